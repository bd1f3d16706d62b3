/*
 * Keeps a string-to-string settings dictionary in one AES-encrypted file at
 * PathManager.GetFirebaseApplyDataFile. Each SaveData overload turns the value into text, loads
 * the file only if nothing has been loaded yet, updates the dictionary and rewrites the whole
 * file. Each GetData overload and HasValue reload the file first, so they see what other code has
 * written since. On disk the file holds a 4-byte IV length, then the IV, then the encrypted text
 * that ParasSaveString builds and ReadFromString parses. Read failures are logged and become the
 * default value, while save failures throw to the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEditor;
using UnityEngine;

namespace ALVERIX.SolvaZo.Core
{
    public static class EncryptedDataManager
    {
        /// <summary>
        /// Write-only switch for the loaded flag. Setting it false makes the next SaveData reload
        /// the file before writing. Setting it true skips that load, so the next save writes only
        /// what is already in memory.
        /// </summary>
        public static bool INITIALIZED { set => _initialized = value; }

        /// <summary>
        /// ファイルへの保存データ
        /// </summary>
        private static readonly Dictionary<string, string> _saveDatas = new Dictionary<string, string>();

        /// <summary>
        /// Its UTF-8 bytes are the AES key for both encryption and decryption. Changing it makes
        /// files written earlier unreadable, and GetData then logs the error and returns defaults.
        /// </summary>
        private const string KEY = "YOUR_AES_KEY_16B";

        /// <summary>
        /// Keys must not contain ":" or a tab, and values must not contain a tab. On reading, an
        /// entry is split at its first colon only, so "a:b:c" loads as key "a" with value "b:c".
        /// </summary>
        public const string VALUE_SPLIT = ":";

        /// <summary>
        /// Ends every entry in the plain text; ParasSaveString then drops the one after the last
        /// entry.
        /// </summary>
        public const string DATA_SPLIT = "\t";

        /// <summary>
        /// Set to true before LoadFromFile runs, so a load that throws is not tried again by
        /// EnsureLoaded.
        /// </summary>
        private static bool _initialized;

        /// <summary>
        /// Adds or overwrites the entry and writes the file at once, so each call costs a full
        /// encrypt, a file write and an AssetDatabase refresh.
        /// </summary>
        public static void SaveData(string key, string value)
        {
            EnsureLoaded();
            _saveDatas[key] = value;
            SaveFile();
        }

        /// <summary>
        /// Stores the number as its text, for example 42 as "42", which the int GetData reads back
        /// with int.TryParse.
        /// </summary>
        public static void SaveData(string key, int value)
        {
            EnsureLoaded();
            _saveDatas[key] = value.ToString();
            SaveFile();
        }

        public static void SaveData(string key, long value)
        {
            EnsureLoaded();
            _saveDatas[key] = value.ToString();
            SaveFile();
        }

        /// <summary>
        /// Reads the disk only on the first access. Later saves work on the in-memory dictionary
        /// without reading the file again.
        /// </summary>
        private static void EnsureLoaded()
        {
            if (!_initialized)
            {
                _initialized = true;
                LoadFromFile();
            }
        }

        /// <summary>
        /// Unboxes the enum as int, so only enums with an int underlying type are accepted and
        /// others throw InvalidCastException. The member is saved as its number, for example a
        /// member equal to 2 is saved as "2".
        /// </summary>
        public static void SaveData<T>(string key, T value) where T : Enum
        {
            SaveData(key, (int)(object)value);
        }

        /// <summary>
        /// Both branches reload the file, so each read sees the current file contents. A missing
        /// key returns defaultValue, and so does any exception, such as a failed decrypt.
        /// </summary>
        public static string GetData(string key, string defaultValue = "")
        {
            try
            {
                if (!_initialized)
                {
                    _initialized = true;
                    LoadFromFile();
                }
                else
                {
                    LoadFromFile();
                }

                if (_saveDatas.TryGetValue(key, out string value))
                {
                    return value;
                }

                return defaultValue;
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                return defaultValue;
            }
        }

        public static int GetData(string key, int defaultValue = 0)
        {
            try
            {
                if (!_initialized)
                {
                    _initialized = true;
                    LoadFromFile();
                }
                else
                {
                    LoadFromFile();
                }

                if (_saveDatas.TryGetValue(key, out string value))
                {
                    // Text that doesn't parse as an int falls back to defaultValue instead of
                    // throwing, for example "abc" or "99999999999", which is beyond int range.
                    if (int.TryParse(value, out int intValue))
                    {
                        return intValue;
                    }

                    return defaultValue;
                }

                return defaultValue;
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                return defaultValue;
            }
        }

        public static long GetData(string key, long defaultValue = 0)
        {
            try
            {
                if (!_initialized)
                {
                    _initialized = true;
                    LoadFromFile();
                }
                else
                {
                    LoadFromFile();
                }

                if (_saveDatas.TryGetValue(key, out string value))
                {
                    // Same fallback as the int overload: text that doesn't parse as a long returns
                    // defaultValue.
                    if (long.TryParse(value, out long longValue))
                    {
                        return longValue;
                    }

                    return defaultValue;
                }

                return defaultValue;
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                return defaultValue;
            }
        }

        public static T GetData<T>(string key, T defaultValue = default) where T : Enum
        {
            try
            {
                if (!_initialized)
                {
                    _initialized = true;
                    LoadFromFile();
                }
                else
                {
                    LoadFromFile();
                }

                if (_saveDatas.TryGetValue(key, out string value))
                {
                    // Enum.Parse accepts numeric text, so the "2" written by SaveData<T> maps back
                    // to the value 2. An unknown name throws, and the catch turns that into
                    // defaultValue.
                    return (T)Enum.Parse(typeof(T), value);
                }

                return defaultValue;
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                return defaultValue;
            }
        }

        /// <summary>
        /// Checks only whether the key exists, so a key stored with an empty value (from "a:")
        /// still counts. Any load error returns false.
        /// </summary>
        public static bool HasValue(string key)
        {
            try
            {
                if (!_initialized)
                {
                    _initialized = true;
                    LoadFromFile();
                }
                else
                {
                    LoadFromFile();
                }

                return _saveDatas.ContainsKey(key);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                return false;
            }
        }

        /// <summary>
        /// タブ区切りの文字列を取得
        /// </summary>
        private static string ParasSaveString()
        {
            var sb = new System.Text.StringBuilder();

            foreach (KeyValuePair<string, string> data in _saveDatas)
            {
                sb.Append(data.Key + VALUE_SPLIT + data.Value + DATA_SPLIT);
            }

            // Removes the separator after the last pair. For example, {a:"1", b:"x"} first builds
            // "a:1<tab>b:x<tab>" and ends as "a:1<tab>b:x".
            sb.Remove(sb.Length - 1, 1);
            return sb.ToString();
        }

        /// <summary>
        /// 特定の形式の文字列からデータを読み取る
        /// </summary>
        private static void ReadFromString(string str)
        {
            // Replaces the whole dictionary with the file contents, so entries that exist only in
            // memory are dropped on each reload.
            _saveDatas.Clear();
            // Empty segments are skipped, so an empty string gives an empty dictionary and doubled
            // tabs add nothing.
            var datas = str.Split(DATA_SPLIT.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

            foreach (string data in datas)
            {
                var values = data.Split(VALUE_SPLIT.ToCharArray(), 2);
                var key = values[0];
                var value = values[1];
                // Add is used rather than the indexer, so a key that appears twice in the text
                // throws; GetData catches and logs this.
                _saveDatas.Add(key, value);
            }
        }

        //　暗号化する
        private static byte[] EncryptString(string plainText)
        {
            var key = Encoding.UTF8.GetBytes(KEY);

            using (var aesAlg = new AesManaged())
            {
                aesAlg.Key = key;
                // A new random IV is made on every call, so saving the same text twice gives
                // different bytes.
                aesAlg.GenerateIV();

                var encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                using (var msEncrypt = new MemoryStream())
                {
                    // Writes the IV length as 4 bytes from BitConverter, in the machine's byte
                    // order, then the IV itself. DecryptString reads back this same layout.
                    msEncrypt.Write(BitConverter.GetBytes(aesAlg.IV.Length), 0, 4);
                    msEncrypt.Write(aesAlg.IV, 0, aesAlg.IV.Length);

                    using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        using (var swEncrypt = new StreamWriter(csEncrypt))
                        {
                            swEncrypt.Write(plainText);
                        }

                        // Disposing the writer closes the crypto stream, which writes the final
                        // padded block. ToArray still works on the closed MemoryStream.
                        return msEncrypt.ToArray();
                    }
                }
            }
        }

        // 復号化
        private static string DecryptString(byte[] cipherText)
        {
            var key = Encoding.UTF8.GetBytes(KEY);

            using (var aesAlg = new AesManaged())
            {
                aesAlg.Key = key;

                string plaintext = "";
                using (var msDecrypt = new MemoryStream(cipherText))
                {
                    // Reads the 4-byte length header, then that many IV bytes. The rest of the
                    // stream is the ciphertext.
                    var ivBuff = new byte[4];
                    msDecrypt.Read(ivBuff, 0, ivBuff.Length);
                    var ivLength = BitConverter.ToInt32(ivBuff, 0);

                    var iv = new byte[ivLength];

                    msDecrypt.Read(iv, 0, iv.Length);
                    aesAlg.IV = iv;

                    var decryptor = aesAlg.CreateDecryptor(key, iv);

                    using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        using (var srDecrypt = new StreamReader(csDecrypt))
                        {
                            // Read the decrypted bytes from the decrypting stream
                            // and place them in a string.
                            plaintext = srDecrypt.ReadToEnd();
                        }
                    }
                }

                return plaintext;
            }
        }

        /// <summary>
        /// Encrypts and then at once decrypts, returning the text after this round trip.
        /// </summary>
        public static string TryEncryptString(string data)
        {
            return DecryptString(EncryptString(data));
        }

        /// <summary>
        /// FileMode.Create truncates any existing file, so the whole dictionary is written each
        /// time. The refresh lets the editor pick up the changed asset. The method returns true
        /// whenever it returns; failures throw.
        /// </summary>
        public static bool SaveFile()
        {
            var encrypted = EncryptString(ParasSaveString());
            using (var stream = new FileStream(PathManager.GetFirebaseApplyDataFile, FileMode.Create))
            {
                stream.Write(encrypted, 0, encrypted.Length);
            }

            AssetDatabase.Refresh();

            return true;
        }

        private static void LoadFromFile()
        {
            var filePath = PathManager.GetFirebaseApplyDataFile;

            // A missing file is first created with an encrypted empty string. That decrypts to ""
            // and loads as an empty dictionary.
            if (!File.Exists(filePath))
            {
                var encrypted = EncryptString("");
                using (var stream = File.Create(filePath))
                {
                    stream.Write(encrypted, 0, encrypted.Length);
                }

                AssetDatabase.Refresh();
            }

            using (var stream = new FileStream(filePath, FileMode.Open))
            {
                var bytes = new byte[stream.Length];
                stream.Read(bytes, 0, bytes.Length);
                var decrypted = DecryptString(bytes);
                ReadFromString(decrypted);
            }
        }
    }
}
