/*
 * Checks the save-text cipher, which XORs each character with a key, so applying it a second time
 * restores the original text.
 */
using Modules.Save;
using Xunit;

namespace Tests.Save
{
    public class EncryptorDecryptorTests
    {
        [Fact]
        public void SaveTextIsXoredWithTheKeyAndComesBackOnASecondPass()
        {
            string json = "{\"steamId\":76561198000000000}";
            string encoded = EncryptorDecryptor.EncryptDecrypt(json);

            Assert.Equal((char)('{' ^ 4584), encoded[0]);
            Assert.Equal(json, EncryptorDecryptor.EncryptDecrypt(encoded));
        }
    }
}
