using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace NorriLix
{
    public class Information
    {
        public class System
        {
            /// <summary>
            /// The same id on every run on this device: a hash of the machine and user names.
            /// </summary>
            public static string GetDeviceHash()
            {
                var bytes = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(global::System.Environment.MachineName + "/" + global::System.Environment.UserName));
                return string.Concat(bytes.Take(16).Select(b => b.ToString("x2")));
            }
        }
    }
}
