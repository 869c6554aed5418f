/*
 * A plain cookie record with settable name, value, domain, path, HttpOnly and Secure flags, and
 * three timestamps; the full constructor fills every field, while the empty one leaves them at
 * their defaults.
 */
using System;

namespace TORREBEX.WPF.WebBrowser
{
    public class CefCookie
    {
        public CefCookie(DateTime _creation, string _domain, DateTime? _expires, bool _httpOnly, DateTime _lastAccess, string _name, string _path, bool _secure, string value)
        {
            this.Creation = _creation;
            this.Domain = _domain;
            // Expires is nullable, unlike Creation and LastAccess, so it can be null; the
            // parameterless constructor leaves it null and both other dates at DateTime.MinValue.
            this.Expires = _expires;
            this.HttpOnly = _httpOnly;
            this.LastAccess = _lastAccess;
            this.Name = _name;
            this.Path = _path;
            this.Secure = _secure;
            this.Value = value;
        }

        public CefCookie() { }

        public DateTime Creation { get; set; }
        public string Domain { get; set; }
        public DateTime? Expires { get; set; }
        public bool HttpOnly { get; set; }
        public DateTime LastAccess { get; set; }
        public string Name { get; set; }
        public string Path { get; set; }
        public bool Secure { get; set; }
        public string Value { get; set; }
    }
}
