// Replacement for the outside library DUELSEncryption: RSA key pairs and public-key encryption (OAEP with SHA-1),
// a text longer than one block done block by block, keys and cipher text as base64.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace DUELSEncryption
{
    public class KeyPair
    {
        public string Public { get; private set; }
        public string Private { get; private set; }

        public static KeyPair Generate(int bits)
        {
            using (RSA rsa = RSA.Create(bits))
            {
                return new KeyPair
                {
                    Public = Convert.ToBase64String(rsa.ExportSubjectPublicKeyInfo()),
                    Private = Convert.ToBase64String(rsa.ExportPkcs8PrivateKey()),
                };
            }
        }
    }

    public static class Crypto
    {
        public static string Encrypt(string publicKey, string text)
        {
            using (RSA rsa = RSA.Create())
            {
                rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(publicKey), out _);
                byte[] data = Encoding.UTF8.GetBytes(text);
                int block = rsa.KeySize / 8 - 42;
                var output = new MemoryStream();
                for (int i = 0; i < data.Length; i += block)
                    output.Write(rsa.Encrypt(data.AsSpan(i, Math.Min(block, data.Length - i)).ToArray(), RSAEncryptionPadding.OaepSHA1));
                return Convert.ToBase64String(output.ToArray());
            }
        }

        public static string Decrypt(string privateKey, string cipherText)
        {
            using (RSA rsa = RSA.Create())
            {
                rsa.ImportPkcs8PrivateKey(Convert.FromBase64String(privateKey), out _);
                byte[] data = Convert.FromBase64String(cipherText);
                int block = rsa.KeySize / 8;
                var output = new MemoryStream();
                for (int i = 0; i < data.Length; i += block)
                    output.Write(rsa.Decrypt(data.AsSpan(i, block).ToArray(), RSAEncryptionPadding.OaepSHA1));
                return Encoding.UTF8.GetString(output.ToArray());
            }
        }
    }
}
