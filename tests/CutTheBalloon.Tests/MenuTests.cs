/*
 * Drives each menu through the host with typed commands and checks screens, header, store and
 * sound against the user database and managers bound in the container. Each test calls Host.Start
 * on DataDir to land on Home, then uses Click to press a button and let the scene change settle.
 * Find, Text and Buttons read the objects that Commands.Live returns, so every assertion sees what
 * a player would see after the last wait. Score writes star records directly, so the select
 * screens have data to show without playing a stage.
 */
using System.Linq;
using CutTheBalloon.Audio;
using CutTheBalloon.Database;
using CutTheBalloon.Scene.Argument;
using Example;
using PrimeFramework.Audio;
using PrimeFramework.Audio.Config;
using PrimeFramework.DI;
using PrimeFramework.Procedure.Scene;
using PrimeFrameworkExternal.Purchase;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace CutTheBalloon.Tests
{
    /// <summary>
    /// The menus, each run from the start through the host with typed commands.
    /// </summary>
    public class MenuTests : GameTest
    {
        /// <summary>
        /// Checks the command's echo so a missing or blocked button fails here, then waits two
        /// seconds of host time so any scene change it starts has finished before the next
        /// assertion.
        /// </summary>
        private static void Click(string name)
        {
            Assert.Equal(name + " pressed", Commands.Run("click " + name));
            Host.Wait(2f);
        }

        /// <summary>
        /// Does not wait, unlike Click: the tests assert the toggle's effect right after it, so a
        /// switch must apply at once.
        /// </summary>
        private static void Flip(string name) => Assert.Equal(name + " pressed", Commands.Run("toggle " + name));

        /// <summary>The active object at path ("Item/Child"), or null.</summary>
        private static GameObject Find(string path)
        {
            // Only the first two segments are used, so "A/B/C" looks up B under A and ignores C.
            var names = path.Split('/');
            var found = Commands.Live().FirstOrDefault(g => g.name == names[0]);
            if (found == null || names.Length == 1) return found;
            var child = found.transform.Find(names[1]);
            // The top-level match gets no active check here, but a child counts only while it is
            // active in the hierarchy, so a hidden child reads as null.
            return child != null && child.gameObject.activeInHierarchy ? child.gameObject : null;
        }

        /// <summary>
        /// Throws NullReferenceException when the path is not found or has no TMP_Text, which fails
        /// the calling test.
        /// </summary>
        private static string Text(string path) => Find(path).GetComponent<TMP_Text>().text;

        /// <summary>
        /// Names come back in the order Commands.Live yields them, and the array assertions rely on
        /// that order; objects whose Button reports CanClick false are left out even if they are
        /// shown.
        /// </summary>
        private static string[] Buttons(string scene) => Commands.Live()
            .Where(g => g.scene.name == scene && g.GetComponent<Button>() != null && g.GetComponent<Button>().CanClick())
            .Select(g => g.name).ToArray();

        /// <summary>
        /// Names the active scene, which the navigation switches on each screen change.
        /// </summary>
        private static string ActiveScene => SceneManager.GetActiveScene().name;

        /// <summary>
        /// The AudioSources on the object bound for Sound, where background music plays.
        /// </summary>
        private static AudioSource[] Music => Container.BindToManager<Sound>().GetComponents<AudioSource>();

        /// <summary>
        /// Stage numbers start at 1 and the enum at 0, so Score(1, 3) records 3 stars for the
        /// enum's first stage. The returned observable is subscribed with no handler, so its value
        /// is dropped.
        /// </summary>
        private static void Score(int stage, int stars) =>
            UserDatabase.Instance.StageRecord.UpdateStageScoreAsObservable(
                SceneInfo.StageName((SceneInfo.StageEnum)(stage - 1)), stars).Subscribe();

        [Fact]
        public void GameOpensOnHomeWithMusicBannerAnalyticsAndItsHeader()
        {
            // A fresh start, so the header, banner and analytics come from startup alone.
            Host.Start(DataDir);

            Assert.Equal("Home", ActiveScene);
            Assert.Contains(Music, s => s.isPlaying && s.clip.name == "Main" && s.volume == 0.9f);
            Assert.Contains("banner", GoogleMobileAds.Api.MobileAds.Shown.Concat(AppLovin.Shown));
            Assert.True(GameAnalyticsSDK.GameAnalytics.Initialized);
            // On Home the header offers only settings: no back button, no title and no counters.
            Assert.Equal(new[] { "SettingsButton" }, Buttons("Header"));
            Assert.Null(Find("TitleText"));
            Assert.Null(Find("Counters"));
            Assert.Equal(new[] { "PlayButton", "WorldSelectButton", "RemoveAdButton", "RestoreButton", "ShopButton" }, Buttons("Home"));

            // Setting the flag hides the remove-ads button within a tenth of a second, but the
            // banner stays until the next start.
            Container.BindToManager<PurchaseManager>().IsAdRemoved = true;
            Host.Wait(0.1f);
            Assert.DoesNotContain("RemoveAdButton", Buttons("Home"));
            // After a restart with ads removed, no banner is shown and the restore button is gone
            // along with the remove-ads button.
            Host.Start(DataDir);
            Assert.DoesNotContain("banner", GoogleMobileAds.Api.MobileAds.Shown.Concat(AppLovin.Shown));
            Assert.Equal(new[] { "PlayButton", "WorldSelectButton", "ShopButton" }, Buttons("Home"));
        }

        [Fact]
        public void WorldSelectListsEnabledWorldsWithTheirStarsAndOpensAStageSelect()
        {
            Host.Start(DataDir);
            // Three stars on the first stage, so World1 below shows "3 / 30" and the other worlds
            // show zero.
            Score(1, 3);
            // A stage list whose third world is enabled: it is listed, but locked and greyed.
            typeof(World).GetField("_isEnable", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .SetValue(UserDatabase.Instance.Stage.World[2], true);
            // The third world's private flag is set before the scene opens, so WorldSelect builds
            // its list with it.
            Click("WorldSelectButton");

            Assert.Equal("WorldSelect", ActiveScene);
            // World3 has a star count but is not in the clickable list: it is present but cannot
            // be pressed.
            Assert.Equal(new[] { "World1", "World2" }, Buttons("WorldSelect"));
            Assert.Equal("3 / 30", Text("World1/StarCount"));
            Assert.Equal("0 / 30", Text("World2/StarCount"));
            Assert.Equal("0 / 30", Text("World3/StarCount"));
            Assert.Contains(Find("World3").GetComponentsInChildren<Image>(), image => image.color == Color.gray);

            Click("World2");
            Assert.Equal("StageSelect", ActiveScene);
            // The stage select gets the pressed world's own object from the database as its
            // argument, not a copy.
            Assert.Same(UserDatabase.Instance.Stage.World[1], Container.BindToManager<SceneFlow>().NavigationService.LatestArgument);
            Assert.Contains("Stage11", Buttons("StageSelect"));

            // The last world has no next one.
            Click("NextWorldButton");
            // The next-world button moved from the second world to the third, which has no world
            // after it, so the button is shown disabled with the coming-soon label.
            Assert.Equal("WORLD3", Text("TitleText"));
            Assert.Equal("COMMING\nSOON", Text("NextWorldButton/Label"));
            Assert.False(Find("NextWorldButton").GetComponent<Button>().interactable);
        }

        [Fact]
        public void StageSelectShowsStarsAndLocksAndTheNextWorld()
        {
            Host.Start(DataDir);
            // Two of three stars, so the first two star toggles on Stage1 are on and the third is
            // off.
            Score(1, 2);
            Click("WorldSelectButton");
            Click("World1");

            Assert.Equal(new[] { true, true, false }, Find("Stage1/Stars").GetComponentsInChildren<Toggle>().Select(t => t.isOn));
            // With only stage 1 scored, Stage2 is open and Stage3 is left out as unclickable,
            // along with its grey colour below.
            Assert.Equal(new[] { "NextWorldButton", "Stage1", "Stage2" }, Buttons("StageSelect"));
            Assert.False(Find("Stage3").GetComponent<Button>().interactable);
            Assert.Equal(Color.gray, Find("Stage3").GetComponent<Image>().color);
            Assert.Equal(Color.white, Find("Stage2").GetComponent<Image>().color);
            Assert.Equal("NEXT\nSTAGE", Text("NextWorldButton/Label"));
            Assert.NotNull(Find("NextWorldButton/Arrow"));

            // From World1 the next-world button opens the second world's stage list, where the
            // third world has no next one.
            Click("NextWorldButton");
            Assert.Contains("Stage11", Buttons("StageSelect"));
            Assert.Equal("COMMING\nSOON", Text("NextWorldButton/Label"));
            Assert.False(Find("NextWorldButton").GetComponent<Button>().interactable);
            Assert.Null(Find("NextWorldButton/Arrow"));

            // Back from a stage, stage select gets the stage's argument: it shows and titles the first world.
            Container.BindToManager<SceneFlow>().NavigationService.Navigator.MoveNavigate.NavigateAsyncAsObservable(
                SceneInfo.SceneName(SceneInfo.SceneEnum.CutTheBalloon_Scenes_StageSelect), new StageArgument(StageOf(12), false)).Subscribe();
            Host.Wait(2f);
            Assert.Equal("WORLD1", Text("TitleText"));
            Assert.Contains("Stage1", Buttons("StageSelect"));
        }

        [Fact]
        public void ShopSellsFourPacksAtTheStorePricesAndAddsOrbsOnlyWhenPaid()
        {
            Host.Start(DataDir);
            Click("ShopButton");

            // Title and price of the four shop entries, in order; the prices come from the store's
            // product metadata.
            Assert.Equal(new[] { "×10 $0.99", "×30 $2.99", "×60 $4.99", "×120 $8.99" },
                Enumerable.Range(1, 4).Select(i => Text($"Shop{i}/Title") + " " + Text($"Shop{i}/Price")));
            var orbs = UserDatabase.Instance.UserRecord.UserData.Orb;

            // Payments are not approved at this point, so the purchase fails and the orb count
            // must not change.
            Click("Shop1");
            Assert.Equal("Purchase failed: 10 orbs.", Text("Body"));
            Assert.Equal(orbs, UserDatabase.Instance.UserRecord.UserData.Orb);
            // Closes the result dialog so the next shop button can be pressed.
            Click("OkButton");

            // From here the store approves payments, so the 30-orb pack succeeds and both the
            // database and the header's orb text rise by 30.
            StandardPurchasingModule.TestPaymentsApproved = true;
            Click("Shop2");
            Assert.Equal("Bought 30 orbs.", Text("Body"));
            Assert.Equal(orbs + 30, UserDatabase.Instance.UserRecord.UserData.Orb);
            Assert.EndsWith($"×{orbs + 30}", Text("OrbText"));
        }

        [Fact]
        public void SettingsShowSaveAndApplyEachSwitch()
        {
            Host.Start(DataDir);
            var setting = Container.BindToManager<SoundSetting>();
            // SE is switched off and saved before the settings screen opens, so its toggles must
            // show the saved values: BGM on, SE off.
            setting.Se.Enable.Value = false;
            setting.Save();
            Click("SettingsButton");

            Assert.True(Find("BgmToggle").GetComponent<Toggle>().isOn);
            Assert.False(Find("SeToggle").GetComponent<Toggle>().isOn);
            Assert.Null(Find("VibrationToggle"));

            Flip("BgmToggle");
            // Turning BGM off stops the music at once, without closing the screen.
            Assert.DoesNotContain(Music, s => s.isPlaying);
            Flip("SeToggle");
            // After a new run the saved values are read back: the two flips are stored, giving BGM
            // off and SE on again.
            NewRun();
            Assert.False(Container.BindToManager<SoundSetting>().Bgm.Enable.Value);
            Assert.True(Container.BindToManager<SoundSetting>().Se.Enable.Value);

            // On this start, saved BGM off means no music plays; flipping it on brings back the
            // Main track.
            Host.Start(DataDir);
            Assert.DoesNotContain(Music, s => s.isPlaying);
            Click("SettingsButton");
            Flip("BgmToggle");
            Assert.Contains(Music, s => s.isPlaying && s.clip.name == "Main");
        }

        [Fact]
        public void AdRemovalAndRestoreGoThroughButTheReceiptCheckKeepsAds()
        {
            Host.Start(DataDir);
            // Payments are approved before the remove-ads purchase, so the store holds a receipt
            // for it.
            StandardPurchasingModule.TestPaymentsApproved = true;
            var purchase = Container.BindToManager<PurchaseManager>();

            Click("RemoveAdButton");
            Assert.True(purchase.PurchaseManage.LocalPurchaseRouter.ProductCollection.WithID("remove_ads").hasReceipt);
            // Even with the receipt, the dialog reports failure for Remove Ads.
            Assert.Equal("Purchase failed: Remove Ads.", Text("Body"));
            Click("OkButton");

            Click("RestoreButton");
            Assert.Equal("Restore ok.", Text("Body"));
            Click("OkButton");
            // After a successful restore, ads are still not marked removed and Home still offers
            // the remove-ads button.
            Assert.False(purchase.IsAdRemoved);
            Assert.Contains("RemoveAdButton", Buttons("Home"));
        }

        [Fact]
        public void HeaderFollowsTheScreensAndBackReturnsWithTheArgument()
        {
            Host.Start(DataDir);
            var orbs = UserDatabase.Instance.UserRecord.UserData.Orb;
            // Three stars so the header's star text reads "3/60".
            Score(1, 3);
            Click("ShopButton");
            // Each screen sets its own header: Shop has Back, WorldSelect has Home, StageSelect
            // has World, and Settings is always there.
            Assert.Equal(new[] { "BackButton", "SettingsButton" }, Buttons("Header"));
            Assert.Equal("SHOP", Text("TitleText"));
            Assert.Equal("3/60", Text("StarsText"));
            Assert.EndsWith($"×{orbs}", Text("OrbText"));
            Click("BackButton");
            Assert.Equal("Home", ActiveScene);

            Click("WorldSelectButton");
            Assert.Equal(new[] { "HomeButton", "SettingsButton" }, Buttons("Header"));
            Assert.Equal("WORLDSELECT", Text("TitleText"));
            Click("World2");
            Assert.Equal(new[] { "WorldButton", "SettingsButton" }, Buttons("Header"));
            Assert.Equal("WORLD2", Text("TitleText"));

            // The shop opened with an argument, as the result screen's shop button opens it.
            var flow = Container.BindToManager<SceneFlow>().NavigationService;
            var world = UserDatabase.Instance.Stage.World[1];
            // The shop is opened with the second world as its argument; BackButton must then
            // return to StageSelect with that same object.
            flow.Navigator.MoveNavigate.NavigateAsyncAsObservable(SceneInfo.SceneName(SceneInfo.SceneEnum.CutTheBalloon_Scenes_Shop), world).Subscribe();
            Host.Wait(2f);
            Click("BackButton");
            Assert.Equal("StageSelect", ActiveScene);
            // Same reference, so the stage select shows and titles the second world again.
            Assert.Same(world, flow.LatestArgument);
            Assert.Equal("WORLD2", Text("TitleText"));
            Click("WorldButton");
            Assert.Equal("WorldSelect", ActiveScene);
        }
    }
}
