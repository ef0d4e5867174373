/*
 * Checks a file's content by comparing two SHA-256 digests and formats byte arrays as lowercase
 * hex. The first digest comes from GetHashSha256, which streams the file through a SHA256 instance
 * shared by the whole class. The second comes from a fresh SHA256 over the file's full bytes. The
 * file counts as intact only when every byte of the two digests agrees.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace JaldeMex.LicenseManager.Utility
{
    public static class CheckAndVerifyFileHelper
    {
        /// <summary>
        /// A single static hasher reused by every GetHashSha256 call.
        /// </summary>
        static SHA256 Sha256 = SHA256.Create();

        public static bool CheckFileIsCorruptedOrNot(string fileName)
        {
            bool blnIsCorrupted = true;
            var hash = CheckAndVerifyFileHelper.GetHashSha256(fileName);
            using (SHA256 sha256Hash = SHA256.Create())
            {
                byte[] data = sha256Hash.ComputeHash(File.ReadAllBytes(fileName));
                bool hashesMatch = true;
                // Compares byte by byte and stops at the first difference. Both digests are 32
                // bytes long.
                for (int i = 0; i < hash.Length; i++)
                {
                    if (hash[i] != data[i])
                    {
                        hashesMatch = false;
                        break;
                    }
                }
                if (hashesMatch)
                {
                    blnIsCorrupted = false;
                }
                else
                {
                    blnIsCorrupted = true;
                }
            }
            return blnIsCorrupted;
        }

        public static string ByteArrayToString(byte[] ba)
        {
            // Writes two lowercase hex digits per byte with no separators, so { 0x0A, 0xFF }
            // becomes "0aff". The capacity of ba.Length * 2 fits that output exactly.
            StringBuilder hex = new StringBuilder(ba.Length * 2);
            foreach (byte b in ba)
            {
                hex.Append(b.ToString("x2"));
            }
            return hex.ToString();
        }

        //Returns a Byte array.
        private static byte[] GetHashSha256(string filename)
        {
            using (FileStream stream = System.IO.File.OpenRead(filename))
            {
                return CheckAndVerifyFileHelper.Sha256.ComputeHash(stream);
            }
        }
    }
}
