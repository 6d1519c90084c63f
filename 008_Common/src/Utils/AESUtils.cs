using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using Serilog;

namespace Common.Utils;

/// <summary>
/// Text encryption with AES; the key and IV both come from one key string.
/// </summary>
public class AESUtils
{
    /// <summary>
    /// AES加密
    /// </summary>
    /// <param name="data">要加密的字符串</param>
    /// <param name="key">密钥（任意长度，如果多于256/8，则会被截取）</param>
    /// <returns>加密后的Base64字符串</returns>
    public static string Encrypt(string data, string key)
    {
        var aesKey = GenerateKey(key, 256 / 8);
        // Both calls fill from the start of the key bytes, so the IV equals the first 16 bytes of
        // aesKey.
        var keyIv = GenerateKey(key, 128 / 8);
        var plainData = Encoding.UTF8.GetBytes(data);
        var result = Encrypt(plainData, aesKey, keyIv);
        return Convert.ToBase64String(result);
    }

    /// <summary>
    /// AES解密
    /// </summary>
    /// <param name="data">要解密的Base64字符串</param>
    /// <param name="key">密钥（任意长度，如果多于256/8，则会被截取）</param>
    /// <returns>解密后的字符串</returns>
    public static string Decrypt(string data, string key)
    {
        var aesKey = GenerateKey(key, 256 / 8);
        var keyIv = GenerateKey(key, 128 / 8);
        var encryptData = Convert.FromBase64String(data);
        var result = Decrypt(encryptData, aesKey, keyIv);
        // A failed decrypt gives an empty array, so the result is an empty string, not an
        // exception.
        return Encoding.UTF8.GetString(result);
    }

    /// <summary>
    /// AES加密
    /// </summary>
    /// <param name="plainData">要加密的数据</param>
    /// <param name="key">Key（AES-256：32位）</param>
    /// <param name="iv">IV向量（固定16位）</param>
    /// <returns>加密后的数据</returns>
    public static byte[] Encrypt(byte[] plainData, byte[] key, byte[] iv)
    {
        try
        {
            using MemoryStream msEncrypt = new MemoryStream();
            using Aes aes = Aes.Create();
            using ICryptoTransform cryptoTransform = aes.CreateEncryptor(key, iv);
            using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, cryptoTransform, CryptoStreamMode.Write))
            {
                csEncrypt.Write(plainData, 0, plainData.Length);
                // Writes the last padded block; ToArray before this would miss it.
                csEncrypt.FlushFinalBlock();
                return msEncrypt.ToArray();
            }
        }
        catch (Exception ex)
        {
            Log.Error(la.pa.aR(), ex);
            // A null or empty key gives empty key bytes, which makes CreateEncryptor throw and
            // lands here.
            return [];
        }
    }

    /// <summary>
    /// AES解密
    /// </summary>
    /// <param name="encryptData">要解密的数据</param>
    /// <param name="key">Key（AES-256：32位）</param>
    /// <param name="iv">IV向量（固定16位）</param>
    /// <returns>解密后的数据</returns>
    public static byte[] Decrypt(byte[] encryptData, byte[] key, byte[] iv)
    {
        try
        {
            using Aes aes = Aes.Create();
            ICryptoTransform cryptoTransform = aes.CreateDecryptor(key, iv);
            using MemoryStream msDecrypt = new MemoryStream(encryptData);
            using CryptoStream csDecrypt = new CryptoStream(msDecrypt, cryptoTransform, CryptoStreamMode.Read);
            using MemoryStream msResult = new MemoryStream();
            csDecrypt.CopyTo(msResult);
            return msResult.ToArray();
        }
        catch (Exception ex)
        {
            Log.Error(la.pa.ar(), ex);
            return [];
        }
    }

    /// <summary>
    /// 根据密钥生成指定长度的字节数组（不足时循环填充，超出时截取）
    /// </summary>
    public static byte[] GenerateKey(string key, int keyByteLength)
    {
        // Returns an empty array instead of a key of the requested length.
        if (key == null || key.Length <= 0)
        {
            return [];
        }
        var retKey = new byte[keyByteLength];
        var tmp = Encoding.UTF8.GetBytes(key);
        if (tmp.Length >= keyByteLength)
        {
            // Cutting at a byte count can split a multi-byte UTF-8 character; only the bytes
            // matter here.
            Array.Copy(tmp, 0, retKey, 0, keyByteLength);
        }
        else
        {
            var div = keyByteLength / tmp.Length;
            var mod = keyByteLength % tmp.Length;
            for (int i = 0; i < div; i++)
            {
                Array.Copy(tmp, 0, retKey, i * tmp.Length, tmp.Length);
            }
            Array.Copy(tmp, 0, retKey, div * tmp.Length, mod);
        }
        return retKey;
    }

    public static string GetMd5(string str)
    {
        using MD5 md5Hash = MD5.Create();
        // 将输入字符串转换为字节数组并计算哈希数据
        byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(str));
        // 创建一个 Stringbuilder 来收集字节并创建字符串
        StringBuilder sBuilder = new StringBuilder();
        // 循环遍历哈希数据的每一个字节并格式化为十六进制字符串
        for (int i = 0; i < data.Length; i++)
        {
            sBuilder.Append(data[i].ToString(la.pa.aS()));
        }
        return sBuilder.ToString();
    }

}
