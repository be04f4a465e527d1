/*
 * Checks CryptoHelper's AES pair and its keyed hash, and the rule by which DifferenceDateTime
 * removes an offer, given its effective and expire dates as yyyy-MM-dd.
 */
namespace GiftBox.Tests
{
    using System;
    using System.Text;
    using Xunit;

    using GiftBox.Core;
    using GiftBox.Core.CompareDate;

    public class CryptoAndDateTests
    {
        [Fact]
        public void AesRoundTripsOnlyWithTheSameKey()
        {
            byte[] plain = Encoding.UTF8.GetBytes("gift box settings");
            byte[] key = Encoding.UTF8.GetBytes("first key");
            byte[] encrypted = CryptoHelper.AESEncrypt(plain, key);

            Assert.NotEqual(plain, encrypted);
            Assert.Equal(plain, CryptoHelper.AESDecrypt(encrypted, key));
            // Decrypting with the wrong key must return, not throw, and must give back bytes other
            // than the plain text.
            Assert.NotEqual(plain, CryptoHelper.AESDecrypt(encrypted, Encoding.UTF8.GetBytes("other key")));
        }

        [Fact]
        public void KeyedHashIsSha512AndDependsOnTheKey()
        {
            byte[] source = Encoding.UTF8.GetBytes("index");
            byte[] hash = CryptoHelper.ComputeHash(source, "k1");

            // 64 bytes is 512 bits, the size of a SHA-512 digest.
            Assert.Equal(64, hash.Length);
            Assert.Equal(hash, CryptoHelper.ComputeHash(source, "k1"));
            Assert.NotEqual(hash, CryptoHelper.ComputeHash(source, "k2"));
        }

        /// <summary>
        /// Offsets are in days from today: a window from yesterday to tomorrow and a window of
        /// today alone are both kept, but one that ended yesterday is removed, so both end dates
        /// count as inside.
        /// </summary>
        [Theory]
        [InlineData(-1, 1, false)]
        [InlineData(0, 0, false)]
        [InlineData(-10, -1, true)]
        public void OfferWindowAroundTodayIsKept(int effectiveDays, int expireDays, bool remove)
        {
            string effective = DateTime.Today.AddDays(effectiveDays).ToString("yyyy-MM-dd");
            string expire = DateTime.Today.AddDays(expireDays).ToString("yyyy-MM-dd");
            using (var window = new DifferenceDateTime(effective, expire))
            {
                Assert.Equal(remove, window.NeedRemoveAppFromListByDateTime());
            }
        }

        /// <summary>
        /// A date that cannot be parsed, at either end, is enough to remove the offer.
        /// </summary>
        [Fact]
        public void UnparsableDateIsRemoved()
        {
            Assert.True(new DifferenceDateTime("not a date", "2099-01-01").NeedRemoveAppFromListByDateTime());
            Assert.True(new DifferenceDateTime("2000-01-01", "never").NeedRemoveAppFromListByDateTime());
        }
    }
}
