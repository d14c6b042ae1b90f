/*
 * Covers the smaller utilities: averaging a texture's colour, a list of strings kept in a data
 * file, scene variables read by key, DelayOperate showing and hiding an object on a timer, IP
 * lookup, and the template tables read by key or key prefix. Time-dependent behaviour is driven
 * frame by frame through EngineLoop.
 */
using System.Collections.Generic;
using System.Linq;
using DominantColor;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class UtilityTests : GameTest
    {
        [Fact]
        public void TheDominantColourIsTheAverageOfThePixels()
        {
            var texture = new Texture2D(2, 1);
            texture.SetPixels32(new[] { new Color32(255, 0, 0, 255), new Color32(0, 0, 255, 255) });
            texture.Apply();

            // Red and blue give (0.5, 0, 0.5), so the result is the plain mean of the pixels, not
            // the most frequent one.
            var color = new DominantRGBColorCalculator().CalculateDominantColor(texture);
            Assert.Equal(0.5f, color.r, 2);
            Assert.Equal(0f, color.g, 2);
            Assert.Equal(0.5f, color.b, 2);
        }

        [Fact]
        public void SavedStringsAreKeptInTheDataFileAndRemovedByPosition()
        {
            // The bundle manager's launch makes the bundle folder the file lives in, as at the game's start.
            var bundles = AssetBundleBrowser.AssetBundlePacker.AssetBundleManager.Instance;
            // RunUntil runs frames until WaitForLaunch holds, within its limit of 10, and returns
            // whether it did; the data file needs the folder this launch creates.
            Assert.True(EngineLoop.RunUntil(bundles.WaitForLaunch, 10));
            var saves = SaveDataManager.Instance;
            // Before anything is saved the list reads as null, while after DeleteAllListData it
            // reads as empty, so callers meet both.
            Assert.Null(saves.ReadListData());
            saves.SaveListData("a");
            saves.SaveListData("b");
            saves.SaveListData("c");
            // From a, b, c, removing the first and then the last leaves only b.
            saves.DeleteFirstListData();
            saves.DeleteLastListData();
            Assert.Equal(new List<string> { "b" }, saves.ReadListData());
            Assert.True(System.IO.File.Exists(saves.GetDataResourcePath()));

            saves.DeleteAllListData();
            Assert.Empty(saves.ReadListData());

            // A damaged file is written anew.
            System.IO.File.WriteAllText(saves.GetDataResourcePath(), "[\"a\",");
            // Saving onto a file that no longer parses starts a new list holding just the new
            // string.
            saves.SaveListData("d");
            Assert.Equal(new List<string> { "d" }, saves.ReadListData());
        }

        [Fact]
        public void SceneVariablesAreReadByKeyWithMinusOneForAMissingKey()
        {
            var variables = new GameObject("Scene").AddComponent<SceneVariables>();
            variables.SceneVariablesList.Add(new SceneVariable { Key = "speed", Value = "2.5" });

            Assert.Equal(2.5f, variables.GetValueFloatByKey("speed"));
            // The value string is parsed as a float, and a key not in the list returns -1 rather
            // than throwing.
            Assert.Equal(-1f, variables.GetValueFloatByKey("missing"));
        }

        [Fact]
        public void DelayedObjectsAppearAfterTheirDelayAndGoAfterTheirLifetime()
        {
            var spark = new GameObject("spark");
            var owner = new GameObject("effect");
            owner.SetActive(false);
            var delays = owner.AddComponent<DelayOperate>();
            delays.OperateArr = new[] { new DelayOperate.Operate { obj = spark, spawnDelay = 0.5f, recycleDelay = 1f } };
            owner.SetActive(true);

            Assert.False(spark.activeSelf);
            // After 35 frames the half-second spawn delay has passed and the object shows; by
            // frame 100 its one-second lifetime has run and it is hidden again.
            EngineLoop.Run(35);
            Assert.True(spark.activeSelf);
            EngineLoop.Run(65);
            Assert.False(spark.activeSelf);
        }

        [Fact]
        public void TheLocalAddressIsFoundForIPv4()
        {
            Assert.False(string.IsNullOrEmpty(IPManager.GetIP(ADDRESSFAM.IPv4)));
        }
    }
}

namespace Tests
{
    public class TableTests : GameTest
    {
        [Fact]
        public void TheTablesAreReadByKeyAndByKeyPrefix()
        {
            // Tem looks up one row by key, a string for most tables and an int for the sub-theme
            // table, and an unknown key gives null; Lis with a prefix returns the matching rows,
            // and the sort table's list starts with key 206.
            Assert.Equal("Nature", ThemeTemplateByte.Instance.Tem("2").name);
            Assert.Equal("cmw_theme_1101", SubThemeTemplateByte.Instance.Tem(1101).productID);
            Assert.Equal(20, TipStoreTemplateByte.Instance.Tem("2").tipsNum);
            Assert.Equal(6, ArtistTemplateByte.Instance.Tem("205").lockType);
            Assert.Equal("206", AllPicSortTemplateByte.Instance.Lis().First().key);
            Assert.Single(ThemeTemplateByte.Instance.Lis("3"));
            Assert.Null(ThemeTemplateByte.Instance.Tem("9"));
        }
    }
}
