/*
 * Serves a local file to CEF and supports single HTTP byte ranges. Open (or the older
 * ProcessRequest) turns the request URL into a file path, opens that file read-only and stores the
 * stream, MIME type and raw Range header in fields. GetResponseHeaders then chooses a 200 or 206
 * response and seeks the stream to the range start. Read (or ReadResponse) copies bytes from that
 * position until none remain, Skip moves the position forward, and Dispose releases the stream.
 * One of the open methods must succeed before the header method runs, because that method reads
 * the stream's length.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using CefSharp;

namespace TORREBEX.WPF.WebBrowser.CefSharp75
{
    public class LocalResourceHandler : IResourceHandler
    {
        /// <summary>
        /// Matches values such as "bytes=100-499", "bytes=100-" or "bytes=-500"; either bound may
        /// be absent.
        /// </summary>
        internal static readonly Regex rangeHeaderPattern = new Regex( "bytes\\=(?<start>[0-9]+)?-(?<end>[0-9]+)?" );

        private string mimeType;

        private Stream stream;

        private string _rangeStr;


        /// <summary>
        /// A missing group makes TryParse fail and leaves that bound at 0, so "bytes=-500" is
        /// treated as bytes 0 through 500.
        /// </summary>
        public void GetResponseHeaders( IResponse response, out long responseLength, out string redirectUrl )
        {
            long start = 0;
            long end   = 0;
            if ( !string.IsNullOrEmpty( this._rangeStr ) )
            {
                Match match = rangeHeaderPattern.Match( this._rangeStr );
                if ( match.Success )
                {
                    long.TryParse( match.Groups[ "start" ].ToString(), out start );
                    long.TryParse( match.Groups[ "end" ].ToString(),   out end );
                }
            }
            response.MimeType = this.mimeType;
            redirectUrl       = null;
            // Sends the whole file with status 200 when no usable range is present: both bounds
            // are 0 (this includes "bytes=0-0"), the end precedes the start, or either bound lies
            // beyond the file length.
            if ( (start == 0 && end == 0) || ( end != 0 && end < start ) || start > this.stream.Length || end > this.stream.Length )
            {
                responseLength     = this.stream.Length;
                redirectUrl        = null;
                response.StatusCode = (int) System.Net.HttpStatusCode.OK;
                response.StatusText = "OK";
            }
            else
            {
                // An open-ended range runs to the last byte. For example, with a 1000-byte file
                // and "bytes=100-", end becomes 999.
                if ( end == 0 )
                {
                    end = this.stream.Length - 1;
                }
                this.stream.Seek( start, SeekOrigin.Begin );
                // The length is clamped to the file size. Continuing the example, min(1000, 1000)
                // - 100 gives 900 bytes and a Content-Range of "bytes 100-999/1000".
                responseLength                 = Math.Min( this.stream.Length, end + 1 ) - start;
                response.Headers[ "Content-Range" ] = String.Format( "bytes {0}-{1}/{2}", start, end, this.stream.Length );
                response.Headers[ "Content-Length" ] = responseLength.ToString();
                response.StatusCode                 = (int) System.Net.HttpStatusCode.PartialContent;
                response.StatusText                 = "Partial Content";
            }
        }


        public bool ProcessRequest( IRequest  request, ICallback callback )
        {
            Uri    uri = new Uri( request.Url );
            this._rangeStr   = request.Headers[ "Range" ];
            // Joins the URI authority and local path, then resolves the result with GetFullPath;
            // any relative result is resolved against the process's current directory.
            string filePath  = Path.GetFullPath( String.Format( "{0}/{1}", uri.Authority, uri.LocalPath ) );
            string extension = Path.GetExtension( filePath );
            string mimeType  = ResourceHandler.GetMimeType( extension );
            if ( File.Exists( @filePath ) )
            {
                Stream openStream = null;
                try
                {
                    openStream = new FileStream( @filePath, FileMode.Open, FileAccess.Read );
                }
                catch
                {
                    return false;
                }

                // The wrapped stream is kept and read directly by this class, while the
                // ResourceHandler instance itself is not used further.
                CefSharp.ResourceHandler rh = ResourceHandler.FromStream( openStream, mimeType, false );
                stream         = rh.Stream;
                this.mimeType = mimeType;
                callback.Continue();
                return true;
            }

            return false;
        }


        /// <summary>
        /// Older counterpart of Read with identical behaviour.
        /// </summary>
        public bool ReadResponse( Stream dataOut, out int bytesRead, ICallback callback )
        {
            callback.Dispose();
            if ( stream == null )
            {
                bytesRead = 0;
                return false;
            }

            // The buffer matches the capacity of CEF's output stream, so each call writes at most
            // one full chunk. Returning false once nothing is read signals the end of the
            // response.
            byte[] buffer = new byte[dataOut.Length];
            bytesRead = stream.Read( buffer, 0, buffer.Length );
            dataOut.Write( buffer, 0, bytesRead );
            return bytesRead > 0;
        }


        public void Cancel()
        {
        }


        /// <summary>
        /// Mirrors ProcessRequest. It also sets handleRequest to true on success and to false when
        /// the file is missing or cannot be opened.
        /// </summary>
        public bool Open( IRequest request, out bool handleRequest, ICallback callback )
        {
            Uri    uri = new Uri( request.Url );
            this._rangeStr   = request.Headers[ "Range" ];
            string filePath  = Path.GetFullPath( String.Format( "{0}/{1}", uri.Authority, uri.LocalPath ) );
            string extension = Path.GetExtension( filePath );
            string mimeType  = ResourceHandler.GetMimeType( extension );
            if ( File.Exists( @filePath ) )
            {
                Stream openStream = null;
                try
                {
                    openStream = new FileStream( @filePath, FileMode.Open, FileAccess.Read );
                }
                catch
                {
                    handleRequest = false;
                    return false;
                }

                CefSharp.ResourceHandler rh = ResourceHandler.FromStream( openStream, mimeType, false );
                stream         = rh.Stream;
                this.mimeType = mimeType;
                callback.Continue();
                handleRequest = true;
                return true;
            }

            handleRequest = false;
            return false;
        }


        public bool Read( Stream dataOut, out int bytesRead, CefSharp.Callback.IResourceReadCallback callback )
        {
            callback.Dispose();
            if ( stream == null )
            {
                bytesRead = 0;
                return false;
            }

            // Reading continues from the position left by GetResponseHeaders' Seek, which is the
            // range start for a 206 response.
            byte[] buffer = new byte[dataOut.Length];
            bytesRead = stream.Read( buffer, 0, buffer.Length );
            dataOut.Write( buffer, 0, bytesRead );
            return bytesRead > 0;
        }


        public bool Skip( long bytesToSkip, out long bytesSkipped, CefSharp.Callback.IResourceSkipCallback callback )
        {
            if ( stream == null )
            {
                bytesSkipped = 0;
                return false;
            }

            // Clamps the skip to the bytes remaining and to zero or more. For example, with a
            // length of 1000, a position of 900 and a request to skip 500, it skips 100.
            bytesSkipped = Math.Max( 0, Math.Min( bytesToSkip, stream.Length - stream.Position ) );
            stream.Seek( bytesSkipped, SeekOrigin.Current );
            return true;
        }


        /// <summary>
        /// Setting stream to null afterwards makes later Read, ReadResponse and Skip calls return
        /// false instead of touching a disposed stream.
        /// </summary>
        public void Dispose()
        {
            stream?.Dispose();
            stream = null;
        }
    }
}
