// Stand-in for Elrozo.Crypto, the maker's SM2/SM4 crypto library, written from its callers in
// src/CheckHelper/DBToMDBHelper.cs (SJDecryptDB/DBToSingleMdb/DBToMdb and SM4Decrypt), over BouncyCastle.
using System;
using System.Text;
using Org.BouncyCastle.Asn1.GM;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities.Encoders;

namespace Elrozo.Crypto
{
    /// <summary>SM2 (curve sm2p256v1, cipher layout C1C3C2, SM3 digest).</summary>
    public static class SM2
    {
        /// <summary>
        /// Decrypts hex cipher text (either hex case; C1 with or without the leading 04 byte) with a hex private key.
        /// Throws (InvalidCipherTextException etc.) on a wrong key or bad cipher text.
        /// </summary>
        public static byte[] Decrypt(string privateKeyHex, string cipherHex)
        {
            var curve = GMNamedCurves.GetByName("sm2p256v1");
            var domain = new ECDomainParameters(curve.Curve, curve.G, curve.N, curve.H);
            var key = new ECPrivateKeyParameters(new BigInteger(1, Hex.Decode(privateKeyHex.Trim())), domain);
            byte[] cipher = Hex.Decode(cipherHex.Trim());
            if (cipher.Length == 0 || cipher[0] != 0x04)
                return Run(key, Prefix04(cipher));
            try
            {
                return Run(key, cipher);
            }
            catch (Exception first)
            {
                // A C1 without 04 whose X happens to start with the byte 04.
                try { return Run(key, Prefix04(cipher)); }
                catch { throw first; }
            }
        }

        private static byte[] Run(ECPrivateKeyParameters key, byte[] cipher)
        {
            var engine = new SM2Engine(SM2Engine.Mode.C1C3C2);
            engine.Init(false, key);
            return engine.ProcessBlock(cipher, 0, cipher.Length);
        }

        private static byte[] Prefix04(byte[] cipher)
        {
            var withPrefix = new byte[cipher.Length + 1];
            withPrefix[0] = 0x04;
            Buffer.BlockCopy(cipher, 0, withPrefix, 1, cipher.Length);
            return withPrefix;
        }
    }

    /// <summary>SM4 block cipher, ECB mode, PKCS7 padding.</summary>
    public class SM4
    {
        /// <summary>The key: 32 hex chars when hexString is true, else 16 UTF-8 bytes.</summary>
        public string secretKey;

        /// <summary>True: key and cipher text are hex. False: key is UTF-8 text, cipher text is base64.</summary>
        public bool hexString;

        /// <summary>Returns the UTF-8 plain text; throws when the text is not valid cipher text for the key.</summary>
        public string DecryptECB(string cipherText)
        {
            byte[] key = hexString ? Hex.Decode(secretKey) : Encoding.UTF8.GetBytes(secretKey);
            byte[] data = hexString ? Hex.Decode(cipherText) : Convert.FromBase64String(cipherText);
            IBufferedCipher cipher = CipherUtilities.GetCipher("SM4/ECB/PKCS7Padding");
            cipher.Init(false, new KeyParameter(key));
            byte[] plain = cipher.DoFinal(data);
            // Strict decoding: bytes that are not UTF-8 mean the key or the cipher text was wrong.
            return new UTF8Encoding(false, true).GetString(plain);
        }
    }
}
