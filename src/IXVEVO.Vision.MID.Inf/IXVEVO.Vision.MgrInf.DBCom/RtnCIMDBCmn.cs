/*
 * Supplies the 18000 offset that DBUtility adds to 900000 for error codes.
 */
namespace IXVEVO.Vision.MgrInf.DBCom
{
    public static class RtnCIMDBCmn
    {
        public static int Code { get { return 18000; } }
    }
}
