/*
 * Calls DeerCSUtils' static helpers directly: price and currency lookups from a product list or a
 * product id, reading a text file, the install version check, and curve points.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class DeerCSUtilsTests : GameTest
    {
        /// <summary>
        /// The first product has a numeric price and a currency code. The second has only a price
        /// text with a leading dollar sign and no code.
        /// </summary>
        static List<object> Products()
        {
            return new List<object>
            {
                new Dictionary<string, object> { { "productID", "cmw_bulb_5" }, { "productPriceNumber", 4.99 }, { "productCurrencyCode", "EUR" } },
                new Dictionary<string, object> { { "productID", "cmw_bulb_20" }, { "productPrice", "$12.5" } },
            };
        }

        [Fact]
        public void PricesComeFromTheNumberOrFromThePriceText()
        {
            // With true, the price comes out as a whole number of cents (4.99 gives "499"). With
            // false, it keeps two decimals, so "$12.5" gives "12.50". An unknown id gives "0", and
            // a product with no code gives "USD".
            Assert.Equal("499", DeerCSUtils.GetProductNumericPriceByIapId(Products(), "cmw_bulb_5", true));
            Assert.Equal("4.99", DeerCSUtils.GetProductNumericPriceByIapId(Products(), "cmw_bulb_5", false));
            Assert.Equal("12.50", DeerCSUtils.GetProductNumericPriceByIapId(Products(), "cmw_bulb_20", false));
            Assert.Equal("0", DeerCSUtils.GetProductNumericPriceByIapId(Products(), "unknown", false));
            Assert.Equal("EUR", DeerCSUtils.GetProductCurrencyCodeByIapId(Products(), "cmw_bulb_5"));
            Assert.Equal("USD", DeerCSUtils.GetProductCurrencyCodeByIapId(Products(), "cmw_bulb_20"));

            // A phone set to German, and a price text with the currency after the number.
            var culture = CultureInfo.CurrentCulture;
            // Under de-DE the comma is the decimal separator, yet "$12.5" must still come out as
            // "12.50". The finally block restores the culture for the other tests.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal("12.50", DeerCSUtils.GetProductNumericPriceByIapId(Products(), "cmw_bulb_20", false));
                var trailing = new List<object> { new Dictionary<string, object> { { "productID", "cmw_bulb_50" }, { "productPrice", "9.99 US$" } } };
                // A currency after the number, as in "9.99 US$", must give 999 cents.
                Assert.Equal("999", DeerCSUtils.GetProductNumericPriceByIapId(trailing, "cmw_bulb_50", true));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ATextFileIsReadFromItsFolderByName()
        {
            // An empty folder and the name "words" must return text starting with "# key=english".
            Assert.StartsWith("# key=english", DeerCSUtils.GetStringByTxtPath("", "words"));
        }

        [Fact]
        public void WithNoServerProductListThePricesComeFromThePhonesList()
        {
            // Without a server product list, the price of 499 cents becomes "4.99", and the
            // currency comes back as CNY.
            var garden = DownloadModule.ServerManager.Instance.GetProductInfoByCode("cmw_theme_1101");
            Assert.Equal(499, garden.price);
            Assert.Equal("Garden", garden.product_name);
            Assert.Equal("4.99", DeerCSUtils.GetProductNumericPriceByIapId("cmw_theme_1101", false));
            Assert.Equal("CNY", DeerCSUtils.GetProductCurrencyCodeByIapId("cmw_theme_1101"));
        }

        [Fact]
        public void ANewInstallIsAnOldUserUntilItsVersionIsStored()
        {
            // A fresh data folder starts as type A and counts as an old user until
            // SetInstallABConfVersion stores the version.
            Assert.Equal(DeerCSUtils.ABConfVersionType.AType, DeerCSUtils.GetCurrentABType());
            Assert.True(DeerCSUtils.IsOldUser());
            DeerCSUtils.SetInstallABConfVersion();
            Assert.False(DeerCSUtils.IsOldUser());
        }

        [Fact]
        public void TheCurvePointsEndAtTheEndPoint()
        {
            // With start (0,0,0), control (1,2,0) and end (2,0,0), the quadratic Bezier at t = 0.5
            // is 0.25·start + 0.5·control + 0.25·end = (0,0,0) + (0.5,1,0) + (0.5,0,0) = (1,1,0).
            // That is the value expected at points[1], and the last point must be the end point.
            var points = DeerCSUtils.GetBeizerList(Vector3.zero, new Vector3(1, 2, 0), new Vector3(2, 0, 0), 4);
            Assert.Equal(4, points.Length);
            Assert.Equal(new Vector3(2, 0, 0), points[3]);
            Assert.Equal(new Vector3(1, 1, 0), points[1]);
        }
    }
}
