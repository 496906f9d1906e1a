/*
 * Builds one rule-check package with faults planted per task, makes an encrypted copy of it, and
 * checks that StartSJSHCheck reports the same findings from both. The Lazy Pkg factory writes
 * parcels, photos, tasks and reference layers through RulePackage. It then copies the database and
 * replaces the egeometry cells of three tables with SM4 ciphertext. The SM4 key is stored in ysj,
 * encrypted with an SM2 public key from KeyPair, whose private half comes back as hex. Both tests
 * read Pkg.Value, so the package and its encrypted copy are built once and shared.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Text;
using Org.BouncyCastle.Asn1.GM;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities;
using Org.BouncyCastle.Utilities.Encoders;
using Xunit;
using static Elrozo.RuleCheck.Tests.RulePackage;

namespace Elrozo.RuleCheck.Tests
{
    public class PackageCheckTests
    {
        /// <summary>
        /// The wyrw row of T9 is later found by its BSM, 'RW' plus this code, so that its geometry
        /// is left unencrypted.
        /// </summary>
        const string T2 = "340100RW0002", T9 = "340100RW0009";

        // Task T: B has no photos (JZ001). Task T2: D1 and D2 overlap (TX001). Both task polygons are larger than their
        // parcels (TX012). Task T9 is marked fwy=1, so its fault (Z without photos) must not be reported. enc.db is the
        // same package encrypted with an SM2 key pair.
        static readonly Lazy<(RulePackage p, string enc, string key)> Pkg = new Lazy<(RulePackage, string, string)>(() =>
        {
            var p = new RulePackage();
            p.Parcel("A", Rect(0, 0, 40)).Photos("A").Parcel("B", Rect(100, 0, 40)).Task(Rect(-10, -10, 160, 60));
            p.Parcel("D1", Rect(0, 100, 40), "0101", T2).Photos("D1", 3, T2)
             .Parcel("D2", Rect(20, 120, 40), "0101", T2).Photos("D2", 3, T2).Task(Rect(-10, 90, 80, 80), T2);
            p.Parcel("Z", Rect(200, 0, 40), "0101", T9).Task(Rect(190, -10, 60, 60), T9);
            // The added BSM columns let one SELECT with a BSM filter run against all three tables
            // in the encryption loop. ysj starts as a plain package, with Encrypted 0 and no pwd,
            // and is switched to encrypted further down.
            p.Sql("UPDATE WYRW SET FWY = '1' WHERE TBBSM = @p0", T9)
             .Sql("ALTER TABLE WYRW ADD COLUMN BSM TEXT").Sql("UPDATE WYRW SET BSM = 'RW' || TBBSM")
             .Sql("ALTER TABLE DTBDLTBGXGC ADD COLUMN BSM TEXT").Sql("UPDATE DTBDLTBGXGC SET BSM = 'GC' || BGHTBBSM")
             .Sql("CREATE TABLE ysj (WKID INTEGER, Encrypted INTEGER, pwd TEXT)").Sql("INSERT INTO ysj VALUES (4548, 0, NULL)");
            var xzq = Rect(-50, -50, 500, 300);
            p.Layer("JC_DLTB", "DLBM", Zone, (xzq, "0101"));
            p.Layer("JC_XZQ", null, Zone, (xzq, null));
            p.Layer("JC_CNGD", null, Zone, (Rect(-5, -5, 50), null));
            p.Layer("LNGDFW", null, Zone, (Rect(-5, -5, 50), null));
            p.Layer("SJXF_PDT", "PDJB", Zone, (Rect(-5, -5, 50), "5"));
            p.Layer("GDHFSX", "ZZSXDM", Zone, (Rect(-5, 195, 20), "JKHF"));
            p.Layer("NYZXMTB", null, Zone, (Rect(-5, 195, 20), null));

            var (priv, pub) = KeyPair();
            // The encrypted copy goes into its own temporary folder, so p.Db stays plain for the
            // first assertion.
            string enc = Path.Combine(Directory.CreateTempSubdirectory("sjsh").FullName, "enc.db");
            File.Copy(p.Db, enc);
            byte[] sm4 = SecureRandom.GetNextBytes(new SecureRandom(), 16);
            var sm2 = new SM2Engine(SM2Engine.Mode.C1C3C2);
            sm2.Init(true, new ParametersWithRandom(pub, new SecureRandom()));
            // The SM2-encrypted secret is the UTF-8 text of the key's hex, 32 characters for 16
            // bytes, not the raw key bytes.
            byte[] pwd = Encoding.UTF8.GetBytes(Hex.ToHexString(sm4));
            // All cells are read into this list before any is rewritten, so each reader is closed
            // before the UPDATEs run on the same connection.
            var cells = new List<(string, long, string)>();
            using (var c = new SQLiteConnection("Data Source=" + enc))
            {
                c.Open();
                foreach (var table in new[] { "dtbdltbgx", "wyrw", "DTBDLTBGXGC" })
                    using (var r = new SQLiteCommand($"SELECT rowid, egeometry FROM {table} WHERE BSM <> 'RW{T9}'", c).ExecuteReader())
                        while (r.Read()) cells.Add((table, r.GetInt64(0), r.GetString(1)));
                // The wyrw cell of T9 stays plain: DecryptDB keeps a cell that does not decrypt but reads as a polygon.
                foreach (var (table, rowid, json) in cells)
                {
                    // A fresh cipher is set up for every cell; PKCS7 padding pads each JSON string
                    // to a multiple of 16 bytes, and the ciphertext is stored as hex text.
                    IBufferedCipher cipher = CipherUtilities.GetCipher("SM4/ECB/PKCS7Padding");
                    cipher.Init(true, new KeyParameter(sm4));
                    Exec(c, $"UPDATE {table} SET egeometry = @p0 WHERE rowid = @p1", Hex.ToHexString(cipher.DoFinal(Encoding.UTF8.GetBytes(json))), rowid);
                }
                // With no WHERE clause, this sets the single ysj row inserted earlier, which marks
                // the package as encrypted.
                Exec(c, "UPDATE ysj SET Encrypted = 1, pwd = @p0", Hex.ToHexString(sm2.ProcessBlock(pwd, 0, pwd.Length)));
            }
            return (p, enc, priv);
        });

        static void Exec(SQLiteConnection c, string sql, params object[] args)
        {
            using var cmd = new SQLiteCommand(sql, c);
            for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("@p" + i, args[i]);
            cmd.ExecuteNonQuery();
        }

        static (string, ECPublicKeyParameters) KeyPair()
        {
            var curve = GMNamedCurves.GetByName("sm2p256v1");
            var gen = new ECKeyPairGenerator();
            gen.Init(new ECKeyGenerationParameters(new ECDomainParameters(curve.Curve, curve.G, curve.N, curve.H), new SecureRandom()));
            var pair = gen.GenerateKeyPair();
            // D is written as exactly 32 unsigned bytes, 64 hex characters, so a key with leading
            // zero bytes keeps its full length.
            return (Hex.ToHexString(BigIntegers.AsUnsignedByteArray(32, ((ECPrivateKeyParameters)pair.Private).D)), (ECPublicKeyParameters)pair.Public);
        }

        [Fact]
        public void StartSJSHCheck_finds_the_planted_faults_of_every_task_in_a_plain_and_an_encrypted_package()
        {
            var (p, enc, key) = Pkg.Value;
            var planted = new[] { "JZ001:B", "TX001:" + T2, "TX012:" + T, "TX012:" + T2 };
            Assert.Equal(planted, Findings(RuleCheckOpertion.StartSJSHCheck(p.Db, p.Open())));
            // The encrypted copy must give the same list as the plain one, so every encrypted
            // egeometry cell has to decrypt back to its JSON, and the plain T9 task cell has to be
            // kept as it is.
            Assert.Equal(planted, Findings(RuleCheckOpertion.StartSJSHCheck(enc, p.Open(), key)));
        }

        [Fact]
        public void StartSJSHCheck_on_an_encrypted_package_needs_the_right_private_key()
        {
            var (p, enc, _) = Pkg.Value;
            // Without a private key, the check must throw with exactly this message.
            Assert.Equal("db包是加密包，但非对称加密私钥（SM2PrivateKey）参数为空！",
                Assert.ThrowsAny<Exception>(() => RuleCheckOpertion.StartSJSHCheck(enc, p.Open())).Message);
            // A freshly generated key differs from the one that encrypted pwd, so decryption is
            // expected to fail with InvalidCipherTextException.
            Assert.ThrowsAny<InvalidCipherTextException>(() => RuleCheckOpertion.StartSJSHCheck(enc, p.Open(), KeyPair().Item1));
        }
    }
}
