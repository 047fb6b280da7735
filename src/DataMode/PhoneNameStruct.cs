/*
 * Holds eight settable string properties and no logic; nothing here parses, checks or converts
 * their values.
 */
namespace GALVAFEN.DataMode
{
    public class PhoneNameStruct
    {
        public string appVcode { get; set; }
        public string battery { get; set; }
        public string serial { get; set; }
        public string device { get; set; }
        public string ALVRcode { get; set; }
        public string valrevioSupport { get; set; }
        public string channel { get; set; }
        public string activity { get; set; }
    }
}
