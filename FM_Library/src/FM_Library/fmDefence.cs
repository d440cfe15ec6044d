/*
 * Static helpers for encrypted file storage, key handling and reading OS identity values. Text
 * lines are joined with CRLF, encoded, DES-encrypted with a fixed key and IV and written to disk;
 * reading reverses each step. Other helpers create an RSA key pair as XML, decrypt RSA data with a
 * private key, and run raw ECB DES without padding over keys the caller supplies. No state is
 * shared: each method builds its own provider, reports exceptions through fmServer.OnError, and
 * signals failure with null, an empty array or an error message.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using System.Net.Mail;
using System.Management;

namespace FM_Library
{
    public class fmDefence
    {
        /// <summary>
        /// Returns an empty array if the file is missing or cannot be decrypted. If the byte
        /// overload returns null, GetString throws and the catch turns that into the empty array.
        /// Splitting keeps empty entries, so "a\r\n\r\nb" gives three lines and a trailing CRLF
        /// gives a final empty string.
        /// </summary>
        public static string[] readFromFile(string filePath, Encoding encoding)
        {
            string[] Result = new string[0];
            if (!File.Exists(filePath)) return Result;
            try
            {
                byte[] data = readFromFile(filePath);
                string strData = encoding.GetString(data);
                Result = strData.Split(new string[] { "\r\n" }, StringSplitOptions.None);
            }
            catch (System.Exception e)
            {
                fmServer.OnError(e);
                Result = new string[0];
            }
            return Result;
        }

        /// <summary>
        /// Decrypts the whole file in one TransformFinalBlock call with the provider's default CBC
        /// mode and PKCS7 padding. It only reads files written by the byte-array writeToFile with
        /// the same key and IV. Null means the file is missing or decryption failed.
        /// </summary>
        public static byte[] readFromFile(string filePath)
        {
            byte[] Result = null;
            if (!System.IO.File.Exists(filePath)) return Result;
            try
            {
                DESCryptoServiceProvider tdesProvider = new DESCryptoServiceProvider();
                byte[] enData = System.IO.File.ReadAllBytes(filePath);
                byte[] Key = new byte[] { 0x01, 0x23, 0x45, 0x67, 0x89, 0xab, 0xcd, 0xef };
                byte[] IV = new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08 };
                System.Security.Cryptography.ICryptoTransform decrWF = tdesProvider.CreateDecryptor(Key, IV);
                Result = decrWF.TransformFinalBlock(enData, 0, enData.Length);
           }
            catch (System.Exception e)
            {
                fmServer.OnError(e);
                Result = null;
            }
            return Result;
        }

        /// <summary>
        /// Lines are joined with CRLF, the separator readFromFile splits on, then encoded and
        /// passed to the encrypting overload. Returns null on success and the exception message
        /// otherwise.
        /// </summary>
        public static string writeToFile(string filePath, string[] lines, Encoding encoding)
        {
            string Result = null;
            try
            {
                string resStr = "";
                for (int i = 0; i < lines.Length; i++)
                {
                    // While the accumulated text is still empty, a line replaces it instead of
                    // being appended, so leading empty lines are not kept: {"", "a"} is written as
                    // "a".
                    if (resStr == "") resStr = lines[i]; else resStr = resStr + "\r\n" + lines[i];
                }
                byte[] data = encoding.GetBytes(resStr);
                Result = writeToFile(filePath, data);
            }
            catch (System.Exception e)
            {
                fmServer.OnError(e);
                Result = e.Message;
            }
            return Result;
        }

        /// <summary>
        /// Uses the same key, IV and default settings as the reader and overwrites any existing
        /// file. Null means success; any failure returns the exception message.
        /// </summary>
        public static string writeToFile(string filePath, byte[] data)
        {
            string Result = null;
            try
            {
                DESCryptoServiceProvider tdesProvider = new DESCryptoServiceProvider();
                byte[] Key = new byte[] { 0x01, 0x23, 0x45, 0x67, 0x89, 0xab, 0xcd, 0xef };
                byte[] IV = new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08 };
                System.Security.Cryptography.ICryptoTransform encrWF = tdesProvider.CreateEncryptor(Key, IV);
                byte[] enData = encrWF.TransformFinalBlock(data, 0, data.Length);
                System.IO.File.WriteAllBytes(filePath, enData);
            }
            catch (System.Exception e)
            {
                fmServer.OnError(e);
                Result = e.Message;
            }
            return Result;
        }
        /// <summary>
        /// Получаем информацию об ОС
        /// </summary>
        /// <returns>Информация об ОС</returns>
        public static string getOSInfo()
        {
            string Result = null;
            try
            {
                ManagementObjectSearcher Searcher = new ManagementObjectSearcher("root\\cimv2", "SELECT * FROM Win32_OperatingSystem");
                foreach (ManagementObject WmiObject in Searcher.Get())
                {
                    // If several objects come back, the last one's values are kept. No objects, or
                    // a missing property that makes ToString throw, both end in null.
                    Result = WmiObject["SerialNumber"].ToString() + " " + WmiObject["InstallDate"].ToString();
                }
            }
            catch (System.Exception e)
            {
                fmServer.OnError(e);
                Result = null;
            }
            return Result;
        }


        /// <summary>
        /// Each call creates a new 1024-bit pair. The public XML holds only the modulus and
        /// exponent; the private XML holds all parameters. On failure both outs stay empty.
        /// </summary>
        public static bool getRSAKeys(out string publicKey, out string privateKey)
        {
            publicKey = ""; privateKey = "";
            bool Result = false;
            try
            {
                //генерируем пару ключей
                RSACryptoServiceProvider myKeyPair = new RSACryptoServiceProvider(1024);
                publicKey = myKeyPair.ToXmlString(false);
                privateKey = myKeyPair.ToXmlString(true);
                Result = true;

            }
            catch (System.Exception e)
            {
                fmServer.OnError(e);
                Result = false;
            }



            return Result;
        }

        /// <summary>
        /// Expects the private-key XML from getRSAKeys. The false flag selects PKCS#1 v1.5 padding,
        /// so data must be encrypted that way with the matching public key.
        /// </summary>
        public static byte[] deCriptRSA(string privateKey, byte[] data)
        {
            byte[] Result = null;
            try
            {
                RSACryptoServiceProvider myTestKey = new RSACryptoServiceProvider();
                myTestKey.FromXmlString(privateKey);
                //раскодируем сообщение
                Result = myTestKey.Decrypt(data, false);

            }
            catch (System.Exception e)
            {
                fmServer.OnError(e);
                Result = null;
            }
            return Result;
        }

        /// <summary>
        /// ECB ignores the IV and no padding is added or removed, so the data length must be a
        /// multiple of 8 bytes. Otherwise the transform throws and null is returned with the
        /// message in errString.
        /// </summary>
        public static byte[] deCriptDES(byte[] key, byte[] IV, byte[] data, out string errString)
        {
            byte[] Result = null;
            errString = "";
            try
            {
                DESCryptoServiceProvider tdesProvider = new DESCryptoServiceProvider();
                tdesProvider.Mode = CipherMode.ECB;
                tdesProvider.Padding = PaddingMode.None;
                System.Security.Cryptography.ICryptoTransform decrWF = tdesProvider.CreateDecryptor(key, IV);
                Result = decrWF.TransformFinalBlock(data, 0, data.Length);

            }
            catch (System.Exception e)
            {
                fmServer.OnError(e);
                errString = e.Message;
                Result = null;
            }
            return Result;
        }


        /// <summary>
        /// Mirrors deCriptDES with the same ECB, no-padding settings, so the output length equals
        /// the input length and the output decrypts back through deCriptDES with the same key.
        /// </summary>
        public static byte[] enCriptDES(byte[] key, byte[] IV, byte[] data, out string errString)
        {
            byte[] Result = null;
            errString = "";
            try
            {
                DESCryptoServiceProvider tdesProvider = new DESCryptoServiceProvider();
                tdesProvider.Mode = CipherMode.ECB;
                tdesProvider.Padding = PaddingMode.None;
                System.Security.Cryptography.ICryptoTransform encrWF = tdesProvider.CreateEncryptor(key, IV);
                Result = encrWF.TransformFinalBlock(data, 0, data.Length);
            }
            catch (System.Exception e)
            {
                fmServer.OnError(e);
                errString = e.Message;
                Result = null;
            }
            return Result;
        }

    }
}
