/*
 * Encrypts and decrypts byte arrays with AES, using a key and IV derived from a byte array the
 * caller supplies, and computes a salted SHA-512 digest. Both AES paths share GenerateKeyIV and
 * PerformCryptography, so the same input key always produces the same AES key and IV. A failure
 * inside the cipher stream comes back as null rather than as an exception.
 */
namespace GiftBox.Core
{
	using System;
	using System.IO;
	using System.Linq;
	using System.Collections.Generic;
	using System.Security.Cryptography;
	using System.Text;

	internal static class CryptoHelper
	{
        public static byte[] AESEncrypt(byte[] source, byte[] key)
        {
            Byte[] result;
            using (Aes aesCipher = Aes.Create())
            {
                Byte[] aesKey = new Byte[32];
                Byte[] aesIV = new Byte[16];
                GenerateKeyIV(key, aesKey, aesIV);
                using (ICryptoTransform encryptor = aesCipher.CreateEncryptor(aesKey, aesIV))
                {
                    result = PerformCryptography(encryptor, source);
                } 
            }

            return result;
        }

        public static byte[] AESDecrypt(byte[] encrypted, byte[] key)
        {
            Byte[] result;
            using (Aes aesCipher = Aes.Create())
            {
                Byte[] aesKey = new Byte[32];
                Byte[] aesIV = new Byte[16];
                GenerateKeyIV(key, aesKey, aesIV);
                using (ICryptoTransform decryptor = aesCipher.CreateDecryptor(aesKey, aesIV))
                {
                    result = PerformCryptography(decryptor, encrypted);
                } 
            }

            return result;
        }

        /// <summary>
        /// FlushFinalBlock adds padding when encrypting and strips it when decrypting, before the
        /// buffer is read. A wrong key or bad padding throws inside the try, and the method returns
        /// null.
        /// </summary>
        private static Byte[] PerformCryptography(ICryptoTransform cryptoTransform, Byte[] data)
        {
            Byte[] encryptedData = null;
            using (var memStream = new MemoryStream ())
            {
                try
                {
                    using (var cryptStream = new CryptoStream (memStream, cryptoTransform, CryptoStreamMode.Write))
                    {
                        cryptStream.Write (data, 0, data.Length);
                        cryptStream.FlushFinalBlock ();

                        encryptedData = memStream.ToArray ();
                    }
                }
                catch (Exception)
                {
                }
            }

            return encryptedData;
        }

        /// <summary>
        /// The IV is the input reversed, then cut or repeated to 16 bytes: key {1,2,3} gives IV
        /// 3,2,1,3,2,1,... ending in 3. The AES key is the IV at offset 0 and again at offset 15,
        /// so byte 31 stays as allocated. An empty input throws on the modulo by zero, and the AES
        /// methods do not catch it.
        /// </summary>
        private static void GenerateKeyIV(Byte[] key, Byte[] aesKey, Byte[] aesIV)
        {
            Byte[] iv = key.Reverse().ToArray();
            if (iv.Length >= 16)
            {
                Array.Copy(iv, aesIV, 16);
            }
            else
            {
                for (int i = 0; i < 16; i++)
                {
                    aesIV[i] = iv[i % iv.Length];
                }
            }

            Array.Copy(aesIV, aesKey, 16);
            Array.Copy(aesIV, 0, aesKey, 15, 16);
        }

        /// <summary>
        /// Hashes the key bytes, then one byte holding (source length + key length) mod 256, then
        /// the source. For example, a 300-byte source with key "ab" inserts 302 % 256 = 46.
        /// </summary>
        public static byte[] ComputeHash(byte[] source, String key)
        {
            byte[] key_data = Encoding.UTF8.GetBytes(key);
            List<byte> hash_source = new List<byte>();
            hash_source.AddRange(key_data);
            hash_source.Add((byte)((source.Length + key_data.Length) % 256));
            hash_source.AddRange(source);

            using (var sha = new SHA512Cng())
            {
                return sha.ComputeHash(hash_source.ToArray());
            }
        }
    }
}
