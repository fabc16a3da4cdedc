/*
 * The signed-in user: the account fills UserName, ShowName, IsVIP and ExpiredDate, and the account
 * panel shows Name, IsVIP and ExpireDate.
 */
namespace EasyPay.Model
{
    public class UserInfo
    {
        public string UserName { get; set; }
        public string ShowName { get; set; }
        public bool IsVIP { get; set; }
        public string ExpiredDate { get; set; }

        public string Name { get; set; }
        public string ExpireDate { get; set; }
    }
}
