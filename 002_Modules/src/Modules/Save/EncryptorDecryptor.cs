/*
 * XORs every character of a string with a fixed static key. Applying the same key a second time
 * restores each character, so this one method both encodes and decodes text.
 */
using UnityEngine;
using System.Text;

namespace Modules.Save
{
    public static class EncryptorDecryptor
    {
        /// <summary>
        /// Text encoded under one key value only comes back under that same value.
        /// </summary>
        public static int key = 4584;
        public static string EncryptDecrypt(string textToEncrypt)
        {
            StringBuilder inSb = new StringBuilder(textToEncrypt);
            StringBuilder outSb = new StringBuilder(textToEncrypt.Length);
            char c;
            for (int i = 0; i < textToEncrypt.Length; i++)
            {
                c = inSb[i];
                c = (char)(c ^ key);
                outSb.Append(c);
            }
            return outSb.ToString();
        }
    }
}
