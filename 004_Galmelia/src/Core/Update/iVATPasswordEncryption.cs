/*
 * Encrypts and decrypts strings with Rijndael in CBC mode and passes ciphertext around as Base64.
 * Both methods rebuild the same key from the pass phrase, salt, hash name and iteration count set
 * in the constructor, and use the same IV. Text encrypted by one instance can therefore be
 * decrypted by any other instance. If any of these settings changes, values already stored can no
 * longer be decrypted.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Galmelia.Core.Update
{
    public class iVATPasswordEncryption
    {
        #region Private member variables
            private  string passPhrase;       // can be any string
            private string saltValue;        // can be any string
            private string hashAlgorithm;    // can be "MD5"
            private int passwordIterations;  // can be any number
            /// <summary>
            /// Turned into bytes with ASCII, so it must be exactly 16 ASCII characters to match
            /// Rijndael's default 128-bit block size.
            /// </summary>
            private string initVector;     // must be 16 bytes
            /// <summary>
            /// In bits. Encrypt and Decrypt ask for keySize / 8 = 32 key bytes.
            /// </summary>
            private int keySize;        // can be 256
        #endregion
        #region Constructors & Destructors
            public iVATPasswordEncryption()
            {
                passPhrase = "<pass-phrase>";       // can be any string
                saltValue = "<salt-value>";        // can be any string
                hashAlgorithm = "SHA1";    // can be "MD5"
                passwordIterations = 2;  // can be any number
                initVector = "<init-vector-16>";     // must be 16 bytes
                keySize = 256;        // can be 256
            }
        #endregion
        #region Public Methods

            public string Encrypt(string plainText)
            {
                byte[] initVectorBytes = Encoding.ASCII.GetBytes(initVector);
                byte[] saltValueBytes = Encoding.ASCII.GetBytes(saltValue);
                byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);
                PasswordDeriveBytes password = new PasswordDeriveBytes(passPhrase, saltValueBytes, hashAlgorithm, passwordIterations);
                // PasswordDeriveBytes gives the same bytes for the same inputs, and this is what
                // lets Decrypt rebuild the key Encrypt used.
                byte[] keyBytes = password.GetBytes(keySize / 8);

                RijndaelManaged symmetricKey = new RijndaelManaged();
                symmetricKey.Mode = CipherMode.CBC; 
                // Create Encryptor  
                ICryptoTransform Encryptor;
                Encryptor = symmetricKey.CreateEncryptor(keyBytes, initVectorBytes); 
                // Create MemoryStream  
                MemoryStream memoryStream;
                memoryStream = new System.IO.MemoryStream(); 
                // Create CryptoStream  
                CryptoStream cryptoStream;
                cryptoStream = new CryptoStream(memoryStream, Encryptor, CryptoStreamMode.Write);
                // Default PKCS7 padding rounds the output up to the next multiple of 16 bytes. For
                // example, a 5-byte UTF-8 input gives 16 cipher bytes, which become 24 Base64
                // characters.
                cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                // Writes the final padded block. Without it the last block would be missing from
                // memoryStream and decryption would fail.
                cryptoStream.FlushFinalBlock();
                byte[] cipherTextBytes = memoryStream.ToArray();
                memoryStream.Close();
                cryptoStream.Close();
                var cipherText = Convert.ToBase64String(cipherTextBytes);

                return cipherText;
            }

            public string Decrypt(string cipherText)
            {
                byte[] InitVectorBytes = Encoding.ASCII.GetBytes(initVector);
                
                var saltValueBytes = Encoding.ASCII.GetBytes(saltValue);
                // Throws FormatException for text that is not Base64. iVATWebProxy relies on that
                // failure to treat a stored password as plain text.
                var cipherTextBytes = Convert.FromBase64String(cipherText);
                var password = new PasswordDeriveBytes(passPhrase, saltValueBytes, hashAlgorithm, passwordIterations);
                var keyBytes = password.GetBytes(keySize / 8);
                var symmetricKey = new RijndaelManaged();
                symmetricKey.Mode = CipherMode.CBC; 
                // Create Decryptor  
                ICryptoTransform Decryptor;
                Decryptor = symmetricKey.CreateDecryptor(keyBytes, InitVectorBytes); 
                // Create MemoryStream  
                System.IO.MemoryStream memoryStream;
                memoryStream = new System.IO.MemoryStream(cipherTextBytes); 
                // Create CryptoStream  
                CryptoStream cryptoStream;
                cryptoStream = new System.Security.Cryptography.CryptoStream(memoryStream, Decryptor, CryptoStreamMode.Read); 
                
                // Since at this stage we don't know the size of decrypted data,  
                // allocate a buffer long enough to hold ciphertext;  
                // plaintext is never longer than ciphertext.  
                byte[] plainTextBytes;
                int decryptedByteCount;
                // The padding is removed during decryption, so the real plaintext length is only
                // known from decryptedByteCount.
                plainTextBytes = new byte[cipherTextBytes.Length]; 
                // Start decrypting.  
                decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);
                memoryStream.Close();
                cryptoStream.Close();
                // Only the bytes actually read are decoded, so the unused tail of the buffer never
                // ends up in the string.
                var plainText = Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
                return plainText;
            }
        #endregion
    }
}
