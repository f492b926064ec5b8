/*
 * Checks the game and language config singletons on an empty data folder. The baked game config
 * loads and its templates are found, a cached config whose client range leaves out the app is
 * replaced by the baked one, version ranges are judged against the app's version, and texts come
 * from the language config or fall back to the given default. Setting a handler's Instance to null
 * and reading it again builds a new handler over the current folder, which is how the cache test
 * forces a reload.
 */
using System.Collections.Generic;
using System.IO;
using com.torvinex.pangolin.config;
using com.torvinex.sharedlang;
using raksha;
using Xunit;

namespace Pangolin.Tests
{
    // The handlers are singletons: each test starts them afresh on its own empty data folder.
    public class ConfigTest : EngineTest
    {
        public ConfigTest()
        {
            // The base constructor has already pointed PANGOLIN_DATA at this test's new folder, so
            // a handler built after this point reads from that folder.
            GameConfigHandler.Instance = null;
            LangConfigHandler.Instance = null;
        }

        public override void Dispose()
        {
            // Cleared before base.Dispose deletes the folder, so no handler made here is left
            // behind for the next test.
            GameConfigHandler.Instance = null;
            LangConfigHandler.Instance = null;
            base.Dispose();
        }

        [Fact]
        public void AFreshInstallLoadsTheBakedConfigAndFindsItsTemplates()
        {
            var config = GameConfigHandler.Instance;

            // With no cache file in the empty folder, the version in use is the baked config's
            // own.
            Assert.Equal(config.BakedConfig.version, config.Version);
            VehicleTemplate starter = config.GlobalConfig.StartingVehicle;
            // Same, not Equal: the lookup by id gives back the very template object held in the
            // config.
            Assert.Same(starter, config.GetVehicleById(starter.id));
            Assert.Same(config.Data.NpcVehicleDatabase[0], config.GetVehicleById(config.Data.NpcVehicleDatabase[0].id));
            Assert.Equal(2, config.GetPlayerLevel(2).Level);
            // Level 1000 lies past the level table, and the lookup gives null rather than
            // throwing.
            Assert.Null(config.GetPlayerLevel(1000));
            Assert.Equal(1, config.GetLeagueRoom(1).Tier);
        }

        [Fact]
        public void ACachedConfigForOtherAppVersionsIsDroppedForTheBakedOne()
        {
            var baked = GameConfigHandler.Instance.BakedConfig;
            // A round trip through bytes gives a separate copy, so the edits below leave the baked
            // config as it was.
            var cached = baked.ToBytes().FromBytes<GameConfig>();
            // The range 9.0 up to 10.0 leaves out the app's 1.20.1.4082, so this cache has to be
            // rejected on load.
            cached.version = "9.0.0.1";
            cached.minimumClientVersion = "9.0";
            cached.maximumClientVersion = "10.0";
            File.WriteAllBytes(GameConfigHandler.Instance.GetCachePath(), cached.ToBytes());

            // The next read of Instance builds a new handler, which finds the cache file just
            // written.
            GameConfigHandler.Instance = null;

            Assert.Equal(baked.version, GameConfigHandler.Instance.Data.version);
        }

        // The app (1.20.1.4082) takes a config from its minimum version up to, not including, its maximum; versions
        // compare part by part, as numbers.
        [Fact]
        public void AConfigFitsTheAppFromItsMinimumVersionUpToButNotIncludingItsMaximum()
        {
            // A minimum equal to the app's version counts as inside: 1.20.1.4082 is at least
            // 1.20.1.4082 and below 1.21.
            Assert.True(new GameConfig { minimumClientVersion = "1.20.1.4082", maximumClientVersion = "1.21" }.IsConfigCompatibleWithApp());
            // 1.9 is below 1.20 because 9 is less than 20 as numbers, not as text; 4082 below 4083
            // keeps the app under the maximum.
            Assert.True(new GameConfig { minimumClientVersion = "1.9", maximumClientVersion = "1.20.1.4083" }.IsConfigCompatibleWithApp());
            // A maximum equal to the app's version leaves the app out.
            Assert.False(new GameConfig { minimumClientVersion = "1.0", maximumClientVersion = "1.20.1.4082" }.IsConfigCompatibleWithApp());
            // 1.20.2 is above 1.20.1 at the third part, so the app is below the minimum.
            Assert.False(new GameConfig { minimumClientVersion = "1.20.2", maximumClientVersion = "2.0" }.IsConfigCompatibleWithApp());
            // The app's 1.20.1.4082 is below 1.20.1.4082.1, which has the same leading parts and
            // one more.
            Assert.True(new LangConfig { minimumClientVersion = "1.20", maximumClientVersion = "1.20.1.4082.1" }.IsConfigCompatibleWithApp());
            // The app's 1.20.1.4082 is above the maximum 1.20.1, so it is not below it.
            Assert.False(new LangConfig { minimumClientVersion = "1.0", maximumClientVersion = "1.20.1" }.IsConfigCompatibleWithApp());
        }

        [Fact]
        public void TextsComeFromTheLanguageConfigElseTheDefault()
        {
            // The handler is built here, before the static Lang.Tran calls below.
            var translator = LangConfigHandler.Instance;

            // A key the language config has returns its translation instead of the default passed
            // in.
            Assert.Equal("Yes, exit", Lang.Tran("quit-confirm", "Exit"));
            Assert.Equal("Not translated", Lang.Tran("no-such-text", "Not translated"));
            // The Number placeholder is filled from the dictionary: the value 3 gives x3.
            Assert.Equal("x3", translator.Tran("times-number", new Dictionary<string, string> { { "Number", "3" } }, null));
        }
    }
}
