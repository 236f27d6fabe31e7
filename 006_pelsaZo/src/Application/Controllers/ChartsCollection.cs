/*
 * Three process-wide static fields, shared and overwritable by any caller.
 */
namespace pelsaZo.Application.Controllers
{
    public static class ChartsCollection 
    {
        public static int prid;
        public static string progressstatus;
        public static string chartlist;
    }
}
