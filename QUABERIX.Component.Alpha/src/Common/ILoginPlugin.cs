/*
 * Login contract that takes user, password and company id and returns a LoginInfo.
 */
namespace QUABERIX.Component.Alpha.Common
{
    public interface ILoginPlugin
    {
        LoginInfo Login(string user, string pwd, string companyId);
    }
}
