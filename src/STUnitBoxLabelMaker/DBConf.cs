/*
 * Plain holder for a database server address, user ID and password.
 */
namespace STUnitBoxLabelMaker
{
    public class DBConf
    {
        public string IP;
        public string UserID;
        public string Pwd;
    }
}
