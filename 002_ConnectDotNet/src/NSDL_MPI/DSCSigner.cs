using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Connect_DotNet.NSDL_MPI
{
    public class RSADSCSigner
    {
        public static string Base64Encode(string plainText)
        {
            return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(plainText));
        }
        public static string Base64Decode(string base64EncodedData)
        {
            return System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(base64EncodedData));
        }


        public static string getEncryptedDigitalSignature(string stringData)
        {
            try
            {
                //Create a UnicodeEncoder to convert between byte array and string.
                UnicodeEncoding ByteConverter = new UnicodeEncoding();

                //Create byte arrays to hold original, encrypted, and decrypted data.
                byte[] dataToEncrypt = ByteConverter.GetBytes(stringData);
                byte[] encryptedData;
                byte[] decryptedData;

                //Create a new instance of RSACryptoServiceProvider to generate 
                //public and private key data.
                using (RSACryptoServiceProvider RSA = new RSACryptoServiceProvider())
                {
                    //Pass the data to ENCRYPT, the public key information 
                    //(using RSACryptoServiceProvider.ExportParameters(false),
                    //and a boolean flag specifying no OAEP padding.
                    encryptedData = RSAEncrypt(dataToEncrypt, RSA.ExportParameters(false), false);

                    //Pass the data to DECRYPT, the private key information 
                    //(using RSACryptoServiceProvider.ExportParameters(true),
                    //and a boolean flag specifying no OAEP padding.
                    decryptedData = RSADecrypt(encryptedData, RSA.ExportParameters(true), false);
                }
                return ByteConverter.GetString(decryptedData);
            }
            catch (ArgumentNullException)
            {
                //Catch this exception in case the input data
                //was null.
                return "Encryption failed";
            }
        }

        public static byte[] RSAEncrypt(byte[] DataToEncrypt, RSAParameters RSAKeyInfo, bool DoOAEPPadding)
        {
            try
            {
                byte[] encryptedData;
                //Create a new instance of RSACryptoServiceProvider.
                using (RSACryptoServiceProvider RSA = new RSACryptoServiceProvider())
                {
                    //Import the RSA Key information. This only needs
                    //toinclude the public key information.
                    RSA.ImportParameters(RSAKeyInfo);

                    //Encrypt the passed byte array and specify OAEP padding.  
                    //OAEP padding is only available on Microsoft Windows XP or
                    //later.  
                    encryptedData = RSA.Encrypt(DataToEncrypt, DoOAEPPadding);
                }
                return encryptedData;
            }
            //Catch and display a CryptographicException  
            //to the console.
            catch (CryptographicException e)
            {
                Console.WriteLine(e.Message);
                throw;
            }
        }

        public static byte[] RSADecrypt(byte[] DataToDecrypt, RSAParameters RSAKeyInfo, bool DoOAEPPadding)
        {
            try
            {
                byte[] decryptedData;
                //Create a new instance of RSACryptoServiceProvider.
                using (RSACryptoServiceProvider RSA = new RSACryptoServiceProvider())
                {
                    //Import the RSA Key information. This needs
                    //to include the private key information.
                    RSA.ImportParameters(RSAKeyInfo);

                    //Decrypt the passed byte array and specify OAEP padding.  
                    //OAEP padding is only available on Microsoft Windows XP or
                    //later.  
                    decryptedData = RSA.Decrypt(DataToDecrypt, DoOAEPPadding);
                }
                return decryptedData;
            }
            //Catch and display a CryptographicException  
            //to the console.
            catch (CryptographicException e)
            {
                Console.WriteLine(e.ToString());
                return null;
            }
        }
    }
    public class DSCSigner
    {
        public static bool isDecrypt(string originalData, string signedDataInText)
        {
            try
            {
                byte[] signedData = Convert.FromBase64String(signedDataInText);

                // The original data should be encoded in utf-8 bytes
                var originalDataBytes = Encoding.UTF8.GetBytes(originalData);

                // create and populate the ContentInfo
                // this supports the CMS attached signature format as wel
                var contentInfo = new System.Security.Cryptography.Pkcs.ContentInfo(originalDataBytes);

                //create and populate SignedCMS
                var signedCMS = new System.Security.Cryptography.Pkcs.SignedCms(contentInfo, true);

                signedCMS.Decode(signedData);
                signedCMS.CheckSignature(false);

                return true;
            }
            catch (Exception ex)
            {
                File.AppendAllText(getNSDLMPILogPath() + "\\resdata.txt", ex.Message + Environment.NewLine);
                return false;
            }
        }
        /// <summary>
        /// Read Log File Path From shrdbms_web.ini.
        /// </summary>
        /// <returns>log file path</returns>
        public static string getNSDLMPILogPath()
        {
            string cFolderPath = @"C:\MPI_Log";
            INIFile cINIFile1 = new INIFile("shrdbms_web.ini");
            string sPath = cINIFile1.Read("NSDLMPI", "logPath").Trim();
            if (!String.IsNullOrEmpty(sPath))
                cFolderPath = sPath;
            return cFolderPath;
        }
        public static string Decrypt(string originalData, string signedDataInText)
        {
            try
            {
                byte[] signedData = Convert.FromBase64String(signedDataInText);

                // The original data should be encoded in utf-8 bytes
                var originalDataBytes = Encoding.UTF8.GetBytes(originalData);

                // create and populate the ContentInfo
                // this supports the CMS attached signature format as wel
                var contentInfo = new ContentInfo(originalDataBytes);

                //create and populate SignedCMS
                var signedCMS = new System.Security.Cryptography.Pkcs.SignedCms();

                signedCMS.Decode(signedData);
                signedCMS.CheckSignature(false);
                return Encoding.UTF8.GetString(signedCMS.ContentInfo.Content);
            }
            catch (Exception)
            {
                return "";
            }
        }
        public static string Encrypt(string originalData)
        {
            string result = "";
            string logFilePath = getNSDLMPILogPath();
            X509Store store = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
            try
            {
                store.Open(OpenFlags.ReadOnly);
                int count = store.Certificates.Count;

                string serialNo = string.Empty;
                serialNo = garvaNor.ssFunctions.GetKeyData("PldgServerCertSerialKEY");
                bool certfound = false;
                foreach (System.Security.Cryptography.X509Certificates.X509Certificate2 cert in store.Certificates)
                {
                    string sNo = cert.SerialNumber;
                    if (serialNo.ToUpper() == sNo.ToUpper())
                    {
                        certfound = true;
                        string sign_algo = cert.SignatureAlgorithm.FriendlyName;
                        string issuer = cert.IssuerName.Name;

                        byte[] pubkey = cert.PublicKey.EncodedKeyValue.RawData;
                        File.WriteAllLines(logFilePath + "\\PubKey.txt", new string[]{"-----BEGIN PUBLIC KEY-----", Convert.ToBase64String(pubkey, Base64FormattingOptions.InsertLineBreaks), "-----END PUBLIC KEY-----",
                "Signature Algorithm : " + sign_algo, "Certificate Serial Number : " + sNo, "Issuer Name : " + issuer});

                        var contentInfo = new System.Security.Cryptography.Pkcs.ContentInfo(Encoding.UTF8.GetBytes(originalData));
                        var signedCms = new System.Security.Cryptography.Pkcs.SignedCms(contentInfo, true); ;
                        var signer = new System.Security.Cryptography.Pkcs.CmsSigner(cert);
                        signedCms.ComputeSignature(signer);
                        result = Convert.ToBase64String(signedCms.Encode());

                        File.WriteAllLines(logFilePath + "\\MPIlog.txt", new string[]{"Certificate found with serial no: " + serialNo + " in certificate store, and successfully signed data: " + result});
                        break;
                    }
                }
                if (count == 0)
                {
                    File.WriteAllLines(logFilePath + "\\MPIlog.txt", new string[]{"Unable to Fetch certificates! No certificates found in certificate store! Certificates Count: " + count.ToString()});
                }
                else if (certfound == false)
                {
                    File.WriteAllLines(logFilePath + "\\MPIlog.txt", new string[]{"Certificate not found in certificate store! Or Unable to find certificate! Certificate serial no: " + serialNo + ", Certificates Count: " + count.ToString()});
                }
            }
            catch (Exception exu)
            {
                File.WriteAllLines(logFilePath + "\\MPIlog.txt", new string[]{"Error: " + exu.Message.ToString()});
            }
            finally
            {
                store.Close();
            }
            return result;
        }
    }
}
