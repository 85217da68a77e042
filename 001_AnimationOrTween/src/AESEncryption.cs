/*
 * Encrypts and decrypts strings with Rijndael and carries the cipher bytes as text through a
 * Base32 coder with its own 32-character alphabet. AESEncrypt turns UTF-8 text into cipher bytes
 * and then into Base32 with the '=' padding stripped. AESDecrypt reverses both steps and returns
 * an empty string on any failure. Both build a 16-byte key and IV through SetCryptKey, so the same
 * key and IV strings must be used on both sides.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

internal class AESEncryption
{
    /// <summary>
    /// Fallback text that SetCryptKey appends to fill a short key or IV out to 16 characters.
    /// </summary>
    private static readonly string defautKey = "REPLACE_WITH_KEY";
    private static readonly string defautIV = "REPLACE_WITH_IV_";

    //字符数据加密 C#
    public static string AESEncrypt(string plainText, string strKey, string strIV)
    {
        // Rijndael.Create defaults to a 128-bit block, CBC mode and PKCS7 padding, so with a
        // 16-byte key this is AES-128.
        SymmetricAlgorithm s = Rijndael.Create();
        byte[] inputByteArray = Encoding.UTF8.GetBytes(plainText);

        s.Key = SetCryptKey(strKey, defautKey);
        s.IV = SetCryptKey(strIV, defautIV);

        MemoryStream ms = new MemoryStream();
        CryptoStream cs = new CryptoStream(
            ms,
            s.CreateEncryptor(),
            CryptoStreamMode.Write
        );
        cs.Write(inputByteArray, 0, inputByteArray.Length);
        // Writes the final padded block, which must happen before ms.ToArray or the last block
        // would be missing.
        cs.FlushFinalBlock();
        byte[] rResult = ms.ToArray();
        cs.Close();
        ms.Close();
        // The cipher output is a whole number of 16-byte blocks; 16 bytes encode to 26 Base32
        // characters plus six '=', and the trim keeps the 26.
        return Base32Encoding.GetString(rResult).TrimEnd('=');
    }

    //字符数据解密
    public static string AESDecrypt(string cipherText, string strKey, string strIV)
    {
        try
        {
            SymmetricAlgorithm s = Rijndael.Create();

            s.Key = SetCryptKey(strKey, defautKey);
            s.IV = SetCryptKey(strIV, defautIV);

            // Base32 text has more characters than the bytes it decodes to, and the plaintext is
            // never longer than the cipher bytes, so this buffer always has room.
            byte[] r1 = new byte[cipherText.Length];

            MemoryStream ms = new MemoryStream(Base32Encoding.GetBytes(cipherText));
            CryptoStream cs = new CryptoStream(
                ms,
                s.CreateDecryptor(),
                               CryptoStreamMode.Read
            );
            // Reads until the buffer is full or the stream ends, without throwing; the unfilled
            // tail stays zero and becomes '\0' characters that are trimmed below.
            cs.ReadAtLeast(r1, r1.Length, false);

            cs.Close();
            ms.Close();
            return Encoding.UTF8.GetString(r1).Trim('\0');
        }
        catch (Exception ex)
        {
            // Bad Base32 characters, a wrong key or IV, or broken padding all end here with an
            // empty result.
            UnityEngine.Debug.Log(ex);
            return string.Empty;
        }
    }

    //补齐并截取16位密钥
    public static byte[] SetCryptKey(string key, string addString)
    {
        // Both callers pass a 16-character default, so Substring always has enough; a key "abc"
        // becomes "abc" plus the default's first 13 characters, and a null key concatenates as
        // empty.
        key += addString;
        key = key.Substring(0, 16);
        // The result is 16 bytes only when those 16 characters are ASCII.
        return Encoding.UTF8.GetBytes(key);
    }
}

/// <summary>
/// Packs 5 bits per character, most significant bit first, and uses each character's position in
/// keyIndexMap as its value.
/// </summary>
public static class Base32Encoding
{
    private readonly static string keyIndexMap = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdef";

    public static byte[] GetBytes(string input)
    {
        if (string.IsNullOrEmpty(input))
        {
            return new byte[0];
        }

        input = input.TrimEnd('=');
        // Floor of the total bits over 8, so leftover bits are dropped: 26 characters (130 bits)
        // give 16 bytes.
        int byteCount = input.Length * 5 / 8;
        byte[] buffer = new byte[byteCount];

        byte curByte = 0, bitsRemaining = 8;
        int mask;
        int arrayIndex = 0;

        foreach (char c in input)
        {
            int cValue = CharToValue(c);

            if (bitsRemaining > 5)
            {
                mask = cValue << (bitsRemaining - 5);
                curByte = (byte)(curByte | mask);
                bitsRemaining -= 5;
            }
            else
            {
                mask = cValue >> (5 - bitsRemaining);
                curByte = (byte)(curByte | mask);
                buffer[arrayIndex++] = curByte;
                curByte = (byte)(cValue << (3 + bitsRemaining));
                bitsRemaining += 3;
            }
        }

        // Writes a partly filled last byte only when the buffer still has a slot for it.
        if (arrayIndex != byteCount)
        {
            buffer[arrayIndex] = curByte;
        }

        return buffer;
    }

    public static string GetString(byte[] byteArray)
    {
        if (byteArray == null || byteArray.Length == 0)
        {
            return string.Empty;
        }

        // Every 5 bytes make 8 characters, rounded up to whole groups: 1 byte gives 8 slots, 2
        // holding data and 6 filled with '='.
        int charCount = (int)Math.Ceiling(byteArray.Length / 5d) * 8;
        char[] charBuffer = new char[charCount];

        byte nextChar = 0, bitsRemaining = 5;
        int arrayIndex = 0;

        foreach (byte b in byteArray)
        {
            nextChar = (byte)(nextChar | (b >> (8 - bitsRemaining)));
            charBuffer[arrayIndex++] = ValueToChar(nextChar);

            if (bitsRemaining < 4)
            {
                nextChar = (byte)((b >> (3 - bitsRemaining)) & 31);
                charBuffer[arrayIndex++] = ValueToChar(nextChar);
                bitsRemaining += 5;
            }

            bitsRemaining -= 3;
            nextChar = (byte)((b << bitsRemaining) & 31);
        }

        // Flushes the last partial character and then pads with '=' up to a multiple of 8.
        if (arrayIndex != charCount)
        {
            charBuffer[arrayIndex++] = ValueToChar(nextChar);
            while (arrayIndex != charCount)
            {
                charBuffer[arrayIndex++] = '=';
            }
        }

        return new string(charBuffer);
    }

    private static int CharToValue(Char c)
    {
        int value = keyIndexMap.IndexOf(c);

        if (value < 0)
        {
            throw new ArgumentException("Character is not a Base32 character.", "c");
        }

        return value;
    }

    private static char ValueToChar(byte b)
    {
        if (b < 32)
        {
            return keyIndexMap[b];
        }

        throw new ArgumentException("Byte is not a value Base32 value.", "b");
    }
}
