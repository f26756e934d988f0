/*
 * A console harness that runs one of several AES scenarios chosen by a test number and prints the
 * results through Utils. Depending on the case, the key and IV come from PBKDF2 derivation, from
 * the ASCII bytes of a fixed string, from the caller's string, or from the random values of a
 * fresh AesManaged. Each case passes them to the private Encrypt and Decrypt helpers. Encrypt
 * writes text through a StreamWriter into a CryptoStream backed by a MemoryStream, and Decrypt
 * reverses this with a StreamReader. The key size and padding choice must match between the two
 * calls.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace TallyConsoleApplication.SecureConnect
{
    /// <summary>
    /// Some AES samples.
    /// </summary>
    class ManagedAesSample
    {
        /// <summary>
        /// Specifies if encryption/decription debug trace messages are enabled.
        /// </summary>
        protected static bool debug = false;

        /// <summary>
        /// Selects a scenario with test. A value outside 0 to 5 prints only the header line. Only
        /// case 2 reads raw, and only case 1 reads bytes.
        /// </summary>
        public static void EncryptAesManaged(string raw, byte[] bytes, int test = 0, int keysize = 256)
        {
            Console.WriteLine(String.Format("\n{0} TEST {1} text={2},{3}", Utils.__FUNCTION__("EncryptAesManaged"), test, raw, Utils.ByteArrayToHexString(bytes)));
            try
            {
                // A new AesManaged carries a randomly generated Key and IV. Cases 0 and 1 use
                // these, and they stay the same for the life of this instance.
                using (AesManaged aesAlg = new AesManaged())
                {
                    switch (test)
                    {
                        case 5:
                            {
                                string password, salt;
                                password = "PLACEHOLDER-KEY-0123456789ABCDEF";
                                // The salt is the first 16 characters of the password itself.
                                salt = password.Substring(0, 16);
                                byte[] key;
                                Pbkdf2Simple pbkdf2Derive = new Pbkdf2Simple();
                                // Requests 32 bytes, the length of a 256-bit AES key.
                                key = pbkdf2Derive.Pbkdf2DeriveBytes(password, salt, 1000, 32);
                                Console.WriteLine(String.Format("Derived key: {0}", Utils.ByteArrayToHexString(key)));
                                Pbkdf2Simple pbkdf2Derive2 = new Pbkdf2Simple();
                                byte[] iv;
                                // Requests 16 bytes, one AES block, for the IV. The higher
                                // iteration count makes it differ from the key bytes.
                                iv = pbkdf2Derive2.Pbkdf2DeriveBytes(password, salt, 2000, 128/8);
                                Console.WriteLine(String.Format("Derived iv: {0}", Utils.ByteArrayToHexString(iv)));
                                // The plaintext encrypted here is the password string, not raw.
                                byte[] encrypted = Encrypt(password, key, iv, 256, false);
                                Console.WriteLine(String.Format("Encrypted data: {0} bytes\n{1}\n{2}", encrypted.Length, Utils.ByteArrayToHexString(encrypted), Convert.ToBase64String(encrypted)));
                            }
                            break;
                        // The 32-character string gives a 32-byte key and a 16-byte IV. With
                        // padding off, the input must be a whole number of 16-byte blocks; the 32
                        // ASCII characters encode to 32 UTF-8 bytes, exactly two blocks.
                        case 4:
                            {
                                string password;
                                password = "0123456789ABCDEF0123456789ABCDEF";
                                byte[] key = Encoding.ASCII.GetBytes(password),
                                    iv = Encoding.ASCII.GetBytes(password.Substring(0, 16));
                                byte[] encrypted = Encrypt(password, key, iv, 256, true);
                                Utils.PrintEncryptedData(encrypted);
                                string decrypted;
                                decrypted = Decrypt(encrypted, key, iv, 256, true);
                                if (debug)
                                    Console.WriteLine(String.Format("Decrypted data: {0}", decrypted));
                                // Runs only when Utils.False() returns true. It passes the ASCII
                                // bytes of the 64-character text, which are 64 bytes or four
                                // blocks.
                                if ((Utils.False()))
                                {
                                    decrypted = Decrypt(Encoding.ASCII.GetBytes("069a5fc6507c089f9bac8ae13b6121e68911e4feb911656b4e5ad574dc0acf18"),
                                        key, iv, 256, true);
                                    if (debug)
                                        Console.WriteLine(String.Format("Decrypted data: {0}", decrypted));
                                }
                            }
                            break;
                        // Uses the default PKCS7 padding. A 32-byte plaintext that is a multiple
                        // of 16 gains a full pad block, giving 48 bytes of ciphertext.
                        case 3:
                            {
                                string password = "PLACEHOLDER-KEY-0123456789ABCDEf";
                                byte[] key = Encoding.ASCII.GetBytes(password),
                                    iv  = Encoding.ASCII.GetBytes(password.Substring(0, 16));
                                byte[] encrypted = Encrypt(password, key, iv);
                                Utils.PrintEncryptedData(encrypted);
                            }
                            break;
                        // raw must have at least 16 characters, or Substring throws into the outer
                        // catch. Its ASCII length must also be a legal AES key length (16, 24 or
                        // 32), or Encrypt returns null.
                        case 2:
                            {
                                // Test with given password string.
                                string password = raw;
                                byte[] key = Encoding.ASCII.GetBytes(password),
                                    iv = Encoding.ASCII.GetBytes(password.Substring(0, 16));
                                byte[] encrypted = Encrypt(password, key, iv, 128);
                                Utils.PrintEncryptedData(encrypted);
                            }
                            break;
                        // Decrypts the caller's bytes with this instance's random Key and IV, not
                        // with the locals built from the string.
                        case 1:
                            {
                                // Test with known/given password string.
                                string password = "PLACEHOLDER-KEY-";
                                byte[] key = Encoding.UTF8.GetBytes(password),
                                    iv = Encoding.ASCII.GetBytes(password.Substring(0, 16));
                                Utils.PrintEncryptedData(Decrypt(bytes, aesAlg.Key, aesAlg.IV, 128));
                            }
                            break;
                        // Round trip with the random key. The ciphertext is printed as UTF-8, so
                        // arbitrary bytes show as replacement characters.
                        case 0:
                            {
                                byte[] encrypted = Encrypt(raw, aesAlg.Key, aesAlg.IV, 128);

                                Console.WriteLine(String.Format("Encrypted data: {0}", Encoding.UTF8.GetString(encrypted)));

                                Utils.PrintEncryptedData(Decrypt(encrypted, aesAlg.Key, aesAlg.IV, 128));
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception from the cases, including Substring range errors, is printed and
                // the method returns normally.
                Console.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Encrypt string with AesManaged.
        /// </summary>
        /// <param name="plainText"></param>
        /// <param name="Key"></param>
        /// <param name="IV"></param>
        /// <returns></returns>
        private static byte[] Encrypt(string plainText, byte[] Key, byte[] IV, int keysize=256, bool nopadding=false)
        {
            // Create an AesManaged object
            // with the specified key and IV.
            using (AesManaged aesAlg = new AesManaged())
            {
                aesAlg.KeySize = keysize;
                // With PaddingMode.None, a plaintext whose UTF-8 length is not a multiple of 16
                // makes the final block fail when the streams close. That CryptographicException
                // is not caught in this method.
                if (nopadding)
                    aesAlg.Padding = PaddingMode.None;

                // Create an encryptor to perform the stream transform.
                // Create the streams used for encryption.
                ICryptoTransform encryptor;
                try
                {
                    // An invalid key or IV length makes CreateEncryptor throw. The helper then
                    // returns null instead of propagating.
                    encryptor = aesAlg.CreateEncryptor(Key, IV);
                }
                catch (Exception)
                {
                    encryptor = null;
                    return null;
                }
                string dKey = Utils.Byte2HexString(Key);
                string dIV = Utils.Byte2HexString(IV);

                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        // Disposing the writer flushes UTF-8 bytes into csEncrypt and closes it,
                        // which writes the final, possibly padded, block.
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {
                            //Write all data to the stream.
                            swEncrypt.Write(plainText);
                        }
                        // This runs after the writer's using block, so the array holds the
                        // complete ciphertext.
                        return msEncrypt.ToArray();
                    }
                }
            }
        }


        /// <summary>
        /// Decrypt with AesManaged.
        /// </summary>
        /// <param name="cipherText"></param>
        /// <param name="Key"></param>
        /// <param name="IV"></param>
        /// <returns></returns>
        private static string Decrypt(byte[] cipherText, byte[] Key, byte[] IV, int keysize =256, bool nopadding = false)
        {
            if (debug)
                Console.WriteLine(String.Format("Decrypting {0},{1} Key={2},{3} iv={4},{5} ", cipherText.Length, Utils.ByteArrayToHexString(cipherText), Key.Length, Utils.ByteArrayToHexString(Key), IV.Length, Utils.ByteArrayToHexString(IV)));

            // Declare the string used to hold the decrypted text.
            string plaintext = null;

            // Create an AesManaged object
            // with the specified key and IV.
            using (AesManaged aesAlg = new AesManaged())
            {
                // Key size and padding must match the Encrypt call. With padding off, a wrong key
                // yields garbage text instead of an exception.
                aesAlg.KeySize = keysize;
                if (nopadding)
                    aesAlg.Padding = PaddingMode.None;

                // Create a decryptor to perform the stream transform.
                ICryptoTransform decryptor = aesAlg.CreateDecryptor(Key, IV);
                // Create the streams used for decryption.
                using (MemoryStream msDecrypt = new MemoryStream(cipherText))
                {
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        // Only read errors are caught here. A bad key length from CreateDecryptor
                        // propagates to the caller.
                        try
                        {
                            using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                            {
                                // Read the decrypted bytes from the decrypting stream
                                // and place them in a string.
                                plaintext = srDecrypt.ReadToEnd();
                            }
                        }

                        catch (CryptographicException ex)
                        {
                            // With PKCS7, a wrong key or IV usually surfaces here as an invalid
                            // padding error.
                            Console.WriteLine(ex.Message);
                        }
                        catch (System.Exception ex)
                        {
                            Console.WriteLine(ex.Message);
                        }
                    }
                }
            }
            // Null when decryption failed and the error was printed.
            return plaintext;
        }
    }
}
