/*
 * Builds MD5 request signatures from key-sorted key/value pairs wrapped in a shared secret, and
 * encrypts or decrypts strings with RSA (PKCS#1 v1.5, split into blocks when the data exceeds one
 * block) and with DES. The signing overloads differ only in input type and in whether a body
 * string is added; each concatenates the sorted pairs, wraps them in the secret and hands the
 * result to MD5Encoding. The RSA methods take keys as XML strings and size their blocks from the
 * key length, so the decrypting side must use the matching key and the same text encoding as the
 * encrypting side. GetKey and GetIV derive the DES key and IV from one key string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Carpa.Web.Script;
using System.IO;

namespace SellaTix.Utils
{
    public class CryptoUtils
    {
        /// <summary>
        /// RSA public key in the XML form that FromXmlString reads: modulus and exponent only, with
        /// no private part.
        /// </summary>
        internal static string AppPublicKey = "<RSAKeyValue><Modulus>2MJTK7d2WQjX7HCXzRO5EHqUiMaFGYWaefxVQO5bKO8zeHTz+0CB4Dl7QE2c8d2S4dLTxz2fvpWFWcz/ImOVI07CyTtjd5PRQ3zAIvaZKlLUpXdvcq1oV2bVYTmJ8/bUjk3Y0Xv/mRFCcqWATLT45e9rCsK4JNMk0Lgppqbnje0=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        /// <summary>
        /// Public key used by RSADefualtEncrypt; its ciphertext can be read only with the matching
        /// private key passed to RSADecrypt.
        /// </summary>
        internal static string DefaultRSACryptoPublicKey = "<RSAKeyValue><Modulus>u/l1T34apZlbThrovSOpRYa/YC5W7DbpGMnpj/hIM2cTvcxbKMLHxiaIAni/nu8TANmF5mfhyaivJH90/rHgoFb9sYuSGom6gx6q7H90ENtQ1vhw61xsr+7VjZ/y3uv2HjKqQt4wAumJDvTdxp5twVZT689ZoErZtl61Ad7VtN8=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        /// <summary>               
        /// 构建连接请求数字签名                
        /// </summary>               
        public static string CreateSign(IHashObject parameters, string secret, string bodyParam = null)
        {
            string res;
            // Delegates to the overload with the out parameter and drops the pre-hash string.
            return CreateSign(parameters, secret, out res, bodyParam);
        }
        /// <summary>
        /// 构建连接请求数字签名                
        /// </summary>               
        public static string CreateSign(IHashObject parameters, string secret, out string signStr, string bodyParam = null)
        {
            // Pairs are sorted by key and each is written as key followed by value with no
            // separator, so {b:2, a:1} gives "a1b2".
            signStr = string.Concat(parameters.OrderBy(item => item.Key).Select(c => string.Format("{0}{1}", c.Key, c.Value)));
            // The secret goes at both ends, and the body, if not blank, follows the pairs: secret
            // "S" and body "X" turn "a1b2" into "Sa1b2XS". The out parameter exposes this string
            // before it is hashed.
            signStr = string.Format("{2}{0}{1}{2}", signStr, !string.IsNullOrWhiteSpace(bodyParam) ? bodyParam : string.Empty, secret);
            return MD5Encoding(signStr);
        }
        /// <summary>
        /// 构建连接请求数字签名                
        /// </summary>               
        public static string CreateSign(IDictionary<string, string> parameters, string secret, string bodyParam = null)
        {
            // Same layout as the IHashObject overload, for string dictionaries, without exposing
            // the pre-hash string.
            string signStr = string.Concat(parameters.OrderBy(item => item.Key).Select(c => string.Format("{0}{1}", c.Key, c.Value)));
            signStr = string.Format("{2}{0}{1}{2}", signStr, !string.IsNullOrWhiteSpace(bodyParam) ? bodyParam : string.Empty, secret);
            return MD5Encoding(signStr);
        }
        /// <summary>               
        /// 构建连接请求数字签名                
        /// </summary>               
        public static string CreateSign(IDictionary<string, object> parameters, string secret)
        {
            // Values are serialized with StringHelper.SerializeJson before concatenation, so the
            // other side must produce the same JSON text for every value or the signatures differ.
            string signStr = string.Concat(parameters.OrderBy(item => item.Key).Select(c => string.Format("{0}{1}", c.Key, StringHelper.SerializeJson(c.Value))));
            // There is no body part here: the signed text is secret + pairs + secret.
            signStr = string.Format("{1}{0}{1}", signStr, secret);
            return MD5Encoding(signStr);
        }

        /// <summary>
        /// MD5加密 
        /// </summary>
        public static string MD5Encoding(string rawPass)
        {
            StringBuilder hex = new StringBuilder();

            using (MD5 md5Hash = MD5.Create())
            {
                // The hash is taken over UTF-8 bytes, so non-ASCII parameter text hashed under
                // another encoding gives a different signature.
                byte[] data = Encoding.UTF8.GetBytes(rawPass);
                byte[] hash = md5Hash.ComputeHash(data);
                foreach (byte t in hash)
                {
                    // Each of the 16 hash bytes becomes two lowercase hex digits, and the full
                    // 32-character string is upper-cased on return.
                    hex.Append(t.ToString("x2"));
                }
            }
            return hex.ToString().ToUpper();
        }

        /// <summary>
        /// 系统RSA加密
        /// </summary>
        public static string RSAEncrypt(string xmlPublicKey, string m_strEncryptString)
        {
            string res;
            try
            {
                RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
                rsa.FromXmlString(xmlPublicKey);
                // Text is encoded as GB2312 here, unlike the other RSAEncrypt overload.
                byte[] originalData = Encoding.GetEncoding("gb2312").GetBytes(m_strEncryptString);
                // Encrypt(…, false) uses PKCS#1 v1.5 padding, which takes 11 bytes of every block,
                // so a 1024-bit key gives 128 − 11 = 117 plaintext bytes per block.
                int bufferSize = rsa.KeySize / 8 - 11;
                if (originalData.Length <= bufferSize)
                {
                    // Input that fits one block is encrypted in a single call, giving exactly
                    // KeySize/8 bytes of ciphertext.
                    res = Convert.ToBase64String(rsa.Encrypt(originalData, false));
                }
                else
                {
                    using (MemoryStream inputStream = new MemoryStream(originalData))
                    using (MemoryStream outputStream = new MemoryStream())
                    {
                        byte[] buffer = new byte[bufferSize];
                        // Input is read in bufferSize chunks. The last chunk may be shorter, so
                        // only len bytes are copied into a block of exactly that size before
                        // encrypting.
                        int len = inputStream.Read(buffer, 0, bufferSize);
                        while (len > 0)
                        {
                            byte[] block = new byte[len];
                            Array.Copy(buffer, 0, block, 0, len);
                            byte[] encryptedBytes = rsa.Encrypt(block, false);
                            // Each block's ciphertext is KeySize/8 bytes. For example, 300 input
                            // bytes with a 1024-bit key split as 117 + 117 + 66 and yield 3 × 128
                            // = 384 bytes before Base64.
                            outputStream.Write(encryptedBytes, 0, encryptedBytes.Length);
                            len = inputStream.Read(buffer, 0, bufferSize);
                        }
                        res = Convert.ToBase64String(outputStream.ToArray(), Base64FormattingOptions.None);
                    }
                }
            }
            catch (Exception)
            {
                // Any failure (bad key XML, encoding or encryption) surfaces as this generic
                // MessageException, and the original exception is not kept.
                throw new MessageException("程序内部错误！");
            }

            return res;
        }

        /// <summary>
        /// Encrypts with DefaultRSACryptoPublicKey. The encode argument is passed through, so null
        /// again means Encoding.Default.
        /// </summary>
        public static string RSADefualtEncrypt(string encryptString, Encoding encode = null)
        {
            return RSAEncrypt(DefaultRSACryptoPublicKey, encryptString, encode);
        }
        public static string RSAEncrypt(string xmlPublicKey, string encryptString, Encoding encode = null)
        {
            string res;

            // Unlike the GB2312 overload, this one has no try/catch, so key or encryption errors
            // reach the caller unchanged.
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
            rsa.FromXmlString(xmlPublicKey);
            // Encoding.Default is the ANSI code page on .NET Framework and UTF-8 on .NET Core.
            // RSADecrypt also decodes with Encoding.Default, so text round-trips only when both
            // ends resolve to the same encoding.
            encode = encode == null ? Encoding.Default : encode;
            byte[] originalData = encode.GetBytes(encryptString);
            int bufferSize = rsa.KeySize / 8 - 11;
            if (originalData.Length <= bufferSize)
            {
                res = Convert.ToBase64String(rsa.Encrypt(originalData, false));
                return res;
            }
            else
            {
                using (MemoryStream inputStream = new MemoryStream(originalData))
                using (MemoryStream outputStream = new MemoryStream())
                {
                    byte[] buffer = new byte[bufferSize];
                    int len = inputStream.Read(buffer, 0, bufferSize);
                    while (len > 0)
                    {
                        byte[] block = new byte[len];
                        Array.Copy(buffer, 0, block, 0, len);
                        byte[] encryptedBytes = rsa.Encrypt(block, false);
                        outputStream.Write(encryptedBytes, 0, encryptedBytes.Length);
                        len = inputStream.Read(buffer, 0, bufferSize);
                    }
                    res = Convert.ToBase64String(outputStream.ToArray(), Base64FormattingOptions.None);
                }
                return res;
            }

        }

        /// <summary>
        /// 系统RSA解密
        /// </summary>
        public static string RSADecrypt(string xmlPrivateKey, string m_strDecryptString, string paramName)
        {
            string sResult;

            try
            {
                var rsa = new RSACryptoServiceProvider();
                rsa.FromXmlString(xmlPrivateKey);
                var encryptedData = Convert.FromBase64String(m_strDecryptString);
                // Ciphertext blocks are a full KeySize/8 bytes, with no padding overhead on this
                // side. This matches the block size that the encrypt methods write out.
                int bufferSize = rsa.KeySize / 8;

                if (encryptedData.Length <= bufferSize)
                {
                    sResult = Encoding.Default.GetString(rsa.Decrypt(encryptedData, false));
                }
                else
                {
                    using (MemoryStream inputStream = new MemoryStream(encryptedData))
                    using (MemoryStream outputStream = new MemoryStream())
                    {
                        byte[] buffer = new byte[bufferSize];
                        int len = inputStream.Read(buffer, 0, bufferSize);
                        while (len > 0)
                        {
                            byte[] block = new byte[len];
                            Array.Copy(buffer, 0, block, 0, len);
                            // For a 1024-bit key, each 128-byte block decrypts back to the chunk
                            // of up to 117 bytes it came from. Chunks are appended in order and
                            // decoded only once at the end, so a multi-byte character split across
                            // chunks is still decoded whole.
                            byte[] decryptedBytes = rsa.Decrypt(block, false);
                            outputStream.Write(decryptedBytes, 0, decryptedBytes.Length);
                            len = inputStream.Read(buffer, 0, bufferSize);
                        }
                        sResult = Encoding.Default.GetString(outputStream.ToArray());
                    }
                }
            }
            catch (Exception)
            {
                // Bad Base64, a wrong key or a block that fails to decrypt all become a
                // MessageException naming paramName, and the cause is dropped.
                throw new MessageException(string.Format("Invalid arguments:{0}", paramName));
            }
            return sResult;
        }


        /// <summary>
        /// DES加密
        /// </summary>
        /// <param name="encryptoContext">待加密的字符串</param>
        /// <returns>加密后的字符串</returns>
        public static string DESEncryptAgent(string encryptoContext)
        {
            // Encrypts with a built-in key string, from which GetKey and GetIV derive the
            // 8-character DES key and IV.
            return DESEncrypt(encryptoContext, "<AGENT_DES_KEY>");
        }
        /// <summary>
        /// DES加密
        /// </summary>
        /// <param name="encryptoContext">待加密的字符串</param>
        /// <returns>加密后的字符串</returns>
        public static string DESEncrypt(string encryptoContext, string cryptoKey)
        {
            string encryptoResult;

            // Key and IV both come from the one cryptoKey string, so the same cryptoKey always
            // yields the same pair.
            string key = GetKey(cryptoKey);
            string iv = GetIV(cryptoKey);

            byte[] iKey = Encoding.UTF8.GetBytes(key);
            byte[] iIV = Encoding.UTF8.GetBytes(iv);
            byte[] byteEncryptoContext = System.Text.Encoding.UTF8.GetBytes(encryptoContext);

            DESCryptoServiceProvider descsp = new DESCryptoServiceProvider();
            // ECB mode with the provider's default PKCS7 padding. The output length is the UTF-8
            // length rounded up to the next multiple of 8, so 5 bytes give 8 and 8 bytes give 16.
            descsp.Mode = CipherMode.ECB;

            System.IO.MemoryStream msResult = new System.IO.MemoryStream();

            CryptoStream cs = new CryptoStream(msResult, descsp.CreateEncryptor(iKey, iIV), CryptoStreamMode.Write);
            cs.Write(byteEncryptoContext, 0, byteEncryptoContext.Length);
            // FlushFinalBlock writes the padded last block into msResult; reading msResult before
            // this call would miss that block.
            cs.FlushFinalBlock();

            encryptoResult = Convert.ToBase64String(msResult.ToArray());

            cs.Close();
            msResult.Close();
            descsp.Clear();

            return encryptoResult;

        }

        /// <summary>
        /// Builds an 8-character key from desKey. The index of its first digit and that digit's
        /// value choose two-character slices, followed by its first and last characters. For
        /// example, "ab3cdefghijk" (digit "3" at index 2) gives "cd" + "cd" + "ij" + "a" + "k" =
        /// "cdcdijak".
        /// </summary>
        private static string GetKey(string desKey)
        {
            string key = string.Empty;
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"\d");

            // If there is no digit, the failed Match reports Index 0, so n is the first character.
            // int.TryParse then fails and sets i to 0, and the i < 2 check below raises it to 2.
            int i = regex.Match(desKey).Index;
            string n = desKey.PadLeft(1, '0').Substring(i, 1);
            // A first digit within the last two characters would make the slice at i + 1 run past
            // the end, so the start is moved back to Length − 4.
            if (i > desKey.Length - 2)
            {
                i = desKey.Length - 4;
            }
            key += desKey.PadLeft(2, '0').Substring(i + 1, 2);
            int.TryParse(n, out i);
            // Same guard for the digit's value, here moving the start to Length − 5.
            if (i > desKey.Length - 2)
            {
                i = desKey.Length - 5;
            }
            key += desKey.PadLeft(2, '0').Substring(i, 2);
            // Values 0 and 1 would start the slice at Length or Length − 1 and run off the end, so
            // i is raised to 2.
            if (i < 2)
            {
                i = 2;
            }
            key += desKey.PadLeft(2, '0').Substring(desKey.Length - i, 2);
            key += desKey.PadLeft(1, '0').Substring(0, 1) + desKey.PadLeft(1, '0').Substring(desKey.Length - 1, 1);
            // Short results get leading zeros, and only 8 characters are kept, the DES key length.
            return key.PadLeft(8, '0').Substring(0, 8);
        }

        /// <summary>
        /// Same scheme as GetKey with other offsets, then reversed. "ab3cdefghijk" gives "de" +
        /// "ef" + "gh" + "b" + "j" = "deefghbj", which reverses to "jbhgfeed".
        /// </summary>
        private static string GetIV(string desKey)
        {
            string key = string.Empty;
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"\d");

            int i = regex.Match(desKey).Index;
            string n = desKey.PadLeft(1, '0').Substring(i, 1);
            if (i > desKey.Length - 2)
            {
                i = desKey.Length - 6;
            }
            key += desKey.PadLeft(2, '0').Substring(i + 2, 2);
            int.TryParse(n, out i);
            if (i > desKey.Length - 2)
            {
                i = desKey.Length - 9;
            }
            key += desKey.PadLeft(2, '0').Substring(i + 2, 2);
            // A digit of 0 or 1 is raised to 4, so the slice at Length − i − 2 stays inside the
            // string.
            if (i < 2)
            {
                i = 4;
            }
            key += desKey.PadLeft(2, '0').Substring(desKey.Length - i - 2, 2);
            key += desKey.PadLeft(1, '0').Substring(1, 1) + desKey.PadLeft(1, '0').Substring(desKey.Length - 2, 1);
            key = Reverse(key);
            return key.PadLeft(8, '0').Substring(0, 8);
        }

        /// <summary>
        /// Reverses by UTF-16 code unit, so "abc" becomes "cba".
        /// </summary>
        private static string Reverse(string reverseString)
        {
            StringBuilder reverseResult = new StringBuilder();

            for (int i = reverseString.Length; i > 0; i--)
            {
                reverseResult.Append(reverseString.Substring(i - 1, 1));
            }
            return reverseResult.ToString();
        }
    }
}
