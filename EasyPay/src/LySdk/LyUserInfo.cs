/*
 * The user signed in through the native SDK: its token and ID, shared by the helper and the
 * account.
 */
namespace EasyPay.LySdk
{
    public class LyUserInfo
    {
        public static LyUserInfo Instance { get; } = new LyUserInfo();

        public string Token { get; set; }
        public string EvritraID { get; set; }
    }
}
