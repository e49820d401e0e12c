/*
 * Returns the MD5 digest of a string's UTF-8 bytes as lowercase hex.
 */
using UnityEngine;
using System;
using System.Text;
using System.Security.Cryptography;


public class NEncrypt
{
    public static string Md5Sum(string str)
    {
        UTF8Encoding  encoder = new UTF8Encoding();
        byte[]        bytes   = encoder.GetBytes(str);

        MD5CryptoServiceProvider md5CSP    = new MD5CryptoServiceProvider();
        byte[]                   hash      = md5CSP.ComputeHash(bytes);
        string                   hashValue = string.Empty;

        for (int i = 0; i < hash.Length; ++i)
        {
            // Each byte becomes two hex digits; PadLeft turns 0x0a into "0a" rather than "a". The
            // 16-byte digest already gives 32 characters, so the final PadLeft leaves the string
            // unchanged.
            hashValue += System.Convert.ToString(hash[i], 16).PadLeft(2, '0');
        }

        return hashValue.PadLeft(32, '0');
    }
}
