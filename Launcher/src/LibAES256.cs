using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// The launcher's encrypted files: settings, licence data, logs and the bundled defaults are
/// UTF-8 text encrypted with AES-256 (CBC, PKCS7 padding) under the key and IV held here, and kept
/// as the raw encrypted bytes.
/// </summary>
public class LibAES256 : Singleton<LibAES256>
{
    private static readonly byte[] m_key = Encoding.ASCII.GetBytes("mH7q2Lw9Xc4Rt8Vb1Nz6Kp3Jd5Gf0Sa2");
    private static readonly byte[] m_iv = Encoding.ASCII.GetBytes("Ye6Ux1Wo4Ti9Qr3E");

    /// <summary>The text of the encrypted file at path; a missing file throws.</summary>
    public string Read(string path)
    {
        return ReadText(File.ReadAllBytes(path));
    }

    /// <summary>Encrypts text and writes it to path, replacing the file.</summary>
    public void Write(string path, string text)
    {
        File.WriteAllBytes(path, Encrypt(text));
    }

    /// <summary>The text of encrypted bytes, e.g. a bundled default's TextAsset bytes.</summary>
    public string ReadText(byte[] bytes)
    {
        using (Aes aes = Create())
        using (ICryptoTransform decryptor = aes.CreateDecryptor())
        {
            return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(bytes, 0, bytes.Length));
        }
    }

    private byte[] Encrypt(string text)
    {
        byte[] plain = Encoding.UTF8.GetBytes(text);
        using (Aes aes = Create())
        using (ICryptoTransform encryptor = aes.CreateEncryptor())
        {
            return encryptor.TransformFinalBlock(plain, 0, plain.Length);
        }
    }

    private static Aes Create()
    {
        Aes aes = Aes.Create();
        aes.KeySize = 256;
        aes.Mode = CipherMode.CBC;
        aes.Padding = PaddingMode.PKCS7;
        aes.Key = m_key;
        aes.IV = m_iv;
        return aes;
    }
}
