using System;
using System.Security.Cryptography;
using System.Text;

namespace DalveLix.Services.Impl
{
    public class EncryptionService : IEncryptionService
    {
        private static readonly byte[] Key = SHA256.HashData(Encoding.UTF8.GetBytes("DalveLix.TastyCorner.Credentials"));

        public string Encrypt(string toEncrypt)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                var plain = Encoding.UTF8.GetBytes(toEncrypt);
                var cipher = aes.EncryptCbc(plain, aes.IV);
                var result = new byte[aes.IV.Length + cipher.Length];
                aes.IV.CopyTo(result, 0);
                cipher.CopyTo(result, aes.IV.Length);
                return Convert.ToBase64String(result);
            }
        }

        public string Decrypt(string toDecrypt)
        {
            var data = Convert.FromBase64String(toDecrypt);
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                var iv = data.AsSpan(0, aes.BlockSize / 8).ToArray();
                var plain = aes.DecryptCbc(data.AsSpan(iv.Length), iv);
                return Encoding.UTF8.GetString(plain);
            }
        }
    }
}
