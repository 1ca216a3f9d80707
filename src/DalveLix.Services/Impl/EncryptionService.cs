/*
 * Encrypts and decrypts strings with AES in CBC mode, using one 256-bit key per installation. The
 * key is read from the quick settings the first time it is needed, or created and saved there when
 * none exists. Encrypt produces Base64 text made of the IV followed by the ciphertext, and Decrypt
 * takes that layout apart again. Text can only be decrypted while the same stored EncryptionKey
 * setting survives, because a new key is generated once that setting is gone.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using DalveLix.Domain.Model;
using DalveLix.Repository;

namespace DalveLix.Services.Impl
{
    public class EncryptionService : IEncryptionService
    {
        private readonly IQuickRepository _quickRepository;
        private byte[] _key;

        public EncryptionService(IQuickRepository quickRepository)
        {
            _quickRepository = quickRepository;
        }

        // a random key of this installation, kept with the app's data
        private byte[] Key
        {
            get
            {
                // The key is cached in the field, so the repository is read at most once per
                // instance. The first time, either the saved Base64 value is decoded or 32 fresh
                // random bytes are created and saved before being returned.
                if (_key == null)
                {
                    var saved = _quickRepository.Get(QuickSettingsType.EncryptionKey);
                    if (saved != null)
                    {
                        _key = Convert.FromBase64String(saved.Value);
                    }
                    else
                    {
                        _key = RandomNumberGenerator.GetBytes(32);
                        _quickRepository.AddOrUpdate(QuickSettingsType.EncryptionKey, Convert.ToBase64String(_key));
                    }
                }
                return _key;
            }
        }

        public string Encrypt(string toEncrypt)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Key;
                var plain = Encoding.UTF8.GetBytes(toEncrypt);
                // The IV is the random one that Aes.Create produced, so it is new for each call.
                // With the default PKCS7 padding, a 5-byte text gives 16 cipher bytes, 32 bytes in
                // all with the IV, and 44 Base64 characters.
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
                // BlockSize is 128 bits, so the first 16 bytes are taken as the IV and the rest as
                // ciphertext. Bad Base64, input shorter than 16 bytes, or a different key each
                // make this method throw.
                var iv = data.AsSpan(0, aes.BlockSize / 8).ToArray();
                var plain = aes.DecryptCbc(data.AsSpan(iv.Length), iv);
                return Encoding.UTF8.GetString(plain);
            }
        }
    }
}
