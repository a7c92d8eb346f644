/*
 * Keeps int values in a dictionary that is read lazily from one PlayerPrefs string. SetInt changes
 * only memory, and Save writes the whole set back as base64 text. ExtractBinary serializes the
 * pairs and seals them with AES-GCM. Decrypt undoes that and returns null for short or altered
 * data, which ImportBinary turns into false while leaving the values unchanged.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace TileTK
{
    /// <summary>
    /// Int values kept encrypted in PlayerPrefs under one key, so that a player can't read or edit
    /// them.
    /// </summary>
    public static class SecurityPlayerPrefs
    {
        private const string PrefsKey = "SecurityPlayerPrefs";
        private const int NonceSize = 12;
        private const int TagSize = 16;
        /// <summary>
        /// SHA-256 gives 32 bytes, so AES-GCM runs as AES-256, with the same key on every install.
        /// </summary>
        private static readonly byte[] Key = SHA256.HashData(Encoding.UTF8.GetBytes("TileTK.SecurityPlayerPrefs"));

        private static Dictionary<string, int> values;

        private static Dictionary<string, int> Values
        {
            get
            {
                // Read back from PlayerPrefs on first use.
                if (values == null)
                {
                    // Stored text that decodes to fewer than 28 bytes or fails the tag check
                    // yields null, so the values start empty; text that is not base64 throws
                    // FormatException.
                    values = Decrypt(Convert.FromBase64String(PlayerPrefs.GetString(PrefsKey, ""))) ?? new Dictionary<string, int>();
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue)
        {
            int value;
            return Values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static void Save()
        {
            PlayerPrefs.SetString(PrefsKey, Convert.ToBase64String(ExtractBinary()));
            PlayerPrefs.Save();
        }

        // All the values, encrypted: nonce, tag, then the cipher text.
        public static byte[] ExtractBinary()
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            // Plain layout is an Int32 count, then each key as a length-prefixed UTF-8 string and
            // its Int32; {"Gold": 300} takes 4 + 5 + 4 = 13 bytes, so 41 with the header.
            writer.Write(Values.Count);
            foreach (KeyValuePair<string, int> pair in Values)
            {
                writer.Write(pair.Key);
                writer.Write(pair.Value);
            }
            byte[] plain = stream.ToArray();

            byte[] data = new byte[NonceSize + TagSize + plain.Length];
            RandomNumberGenerator.Fill(data.AsSpan(0, NonceSize));
            using (AesGcm aes = new AesGcm(Key, TagSize))
            {
                aes.Encrypt(data.AsSpan(0, NonceSize), plain, data.AsSpan(NonceSize + TagSize), data.AsSpan(NonceSize, TagSize));
            }
            return data;
        }

        // Data that does not decrypt leaves the values as they were.
        public static bool ImportBinary(byte[] data)
        {
            Dictionary<string, int> imported = Decrypt(data);
            if (imported == null)
            {
                return false;
            }
            // The import replaces the values outright, so keys missing from it are dropped, and
            // Save persists the new set at once.
            values = imported;
            Save();
            return true;
        }

        private static Dictionary<string, int> Decrypt(byte[] data)
        {
            // Fewer than 28 bytes cannot hold a nonce and a tag, and would give a negative plain
            // length below.
            if (data.Length < NonceSize + TagSize)
            {
                return null;
            }
            byte[] plain = new byte[data.Length - NonceSize - TagSize];
            try
            {
                using (AesGcm aes = new AesGcm(Key, TagSize))
                {
                    // A changed, truncated or foreign blob fails the tag check and throws, which
                    // is caught below as null.
                    aes.Decrypt(data.AsSpan(0, NonceSize), data.AsSpan(NonceSize + TagSize), data.AsSpan(NonceSize, TagSize), plain);
                }
            }
            catch (CryptographicException)
            {
                return null;
            }

            BinaryReader reader = new BinaryReader(new MemoryStream(plain));
            Dictionary<string, int> result = new Dictionary<string, int>();
            for (int count = reader.ReadInt32(); count > 0; count--)
            {
                result[reader.ReadString()] = reader.ReadInt32();
            }
            return result;
        }
    }
}
