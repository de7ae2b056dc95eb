// Stand-in for the THCUtils library: AES string encryption, handed on to System.Security.Cryptography.
using System;
using System.Security.Cryptography;
using System.Text;

namespace THCUtils
{
    public static class Encryption
    {
        public static string EncryptString( string text, string passPhrase, string salt )
        {
            using( Aes aes = CreateAes( passPhrase, salt ) )
                return Convert.ToBase64String( aes.EncryptCbc( Encoding.UTF8.GetBytes( text ), aes.IV ) );
        }

        public static string DecryptString( string cipherText, string passPhrase, string salt )
        {
            using( Aes aes = CreateAes( passPhrase, salt ) )
                return Encoding.UTF8.GetString( aes.DecryptCbc( Convert.FromBase64String( cipherText ), aes.IV ) );
        }

        // Key (32 bytes) and IV (16 bytes) both derived from the pass phrase and salt.
        private static Aes CreateAes( string passPhrase, string salt )
        {
            byte[] bytes = Rfc2898DeriveBytes.Pbkdf2( passPhrase, Encoding.UTF8.GetBytes( salt ), 10000, HashAlgorithmName.SHA256, 48 );
            Aes aes = Aes.Create();
            aes.Key = bytes[ ..32 ];
            aes.IV = bytes[ 32.. ];
            return aes;
        }
    }
}
