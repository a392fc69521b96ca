/*
 * Pins down the rules under those jobs one at a time: the order of the registration form's local
 * checks, how a high-score reply is laid out and coloured, bonus clamping and tamper resets, the
 * difficulty and malus tables, the object pool's naming and double frees, the benchmark levels,
 * and ad frequency and timing. Most tests reach private fields and methods through the World
 * helpers Field, SetField and Call, so they check values the screens don't show. Fixed inputs make
 * each expected number traceable.
 */
using System.Linq;
using LitJson;
using UnityEngine;
using Xunit;
using static Game.Tests.World;

namespace Game.Tests
{
    /// <summary>The rules, branches and error paths that the jobs rest on.</summary>
    public class RuleTests
    {
        [Fact]
        public void RegistrationChecks_RunInOrder_StopAtTheFirstFailure_AndAnUnreachableServerGivesTheGenericError()
        {
            ToHome();
            Send("Home", "OnBtnConnectClicked");
            GUI_Inscription scrptForm = Get<GUI_Inscription>("Inscription");
            // Columns are mail, pseudo, password, repeat, day, month, year, then the expected
            // message key. Each row fails at one check while passing all earlier ones, so the
            // order is: mail missing, mail invalid (bob@example fails; .info and .fr pass), pseudo
            // missing, a 2-letter pseudo, repeat missing, a date field empty, passwords differing,
            // password too short, and last a non-numeric date. That is why day x goes unreported
            // until then.
            string[][] tCases =
            {
                new[] { "", "bob", "secret1", "secret1", "3", "5", "1990", "REGISTER_ERROR_MAIL_MISSING" },
                new[] { "bob@example", "bob", "secret1", "secret1", "3", "5", "1990", "REGISTER_ERROR_MAIL_INVALID" },
                new[] { "bob@example.info", "", "", "", "", "", "", "REGISTER_ERROR_PSEUDO_MISSING" },
                new[] { "bob@example.fr", "", "", "", "", "", "", "REGISTER_ERROR_PSEUDO_MISSING" },
                new[] { "bob@example.fr", "bo", "", "", "", "", "", "REGISTER_ERROR_LOGIN_TOOSHORT" },
                new[] { "bob@example.fr", "bob", "secret1", "", "", "", "", "REGISTER_ERROR_PASS_MISSING" },
                new[] { "bob@example.fr", "bob", "abc", "abd", "3", "", "1990", "REGISTER_ERROR_DATE_MISSING" },
                new[] { "bob@example.fr", "bob", "abc", "abd", "x", "5", "1990", "REGISTER_ERROR_PASS_MISMATCH" },
                new[] { "bob@example.fr", "bob", "abc", "abc", "x", "5", "1990", "REGISTER_ERROR_PASS_TOOSHORT" },
                new[] { "bob@example.fr", "bob", "secret1", "secret1", "3", "May", "1990", "REGISTER_ERROR_DATE_INVALID" },
            };
            void Register(string[] _tFields)
            {
                UIInput[] tInputs = { scrptForm.inputMail, scrptForm.inputPseudo, scrptForm.inputPass, scrptForm.inputPass2, scrptForm.inputDateDay, scrptForm.inputDateMonth, scrptForm.inputDateYear };
                for (int i = 0; i < tInputs.Length; i++) tInputs[i].text = _tFields[i];
                Send("Inscription", "OnBtnRegisterClicked");
            }
            foreach (string[] tCase in tCases)
            {
                Register(tCase);
                Assert.Equal(Language.Get(tCase[7]), scrptForm.lblError.text);
                // A local refusal must never leave the button blocked.
                Assert.False((bool)Field(scrptForm, "bBlockedButton"));
            }

            // Pointing the service at a path with no web service lets a valid form reach the
            // network. The button must stay blocked while waiting, and the failed reply must show
            // the generic error.
            GST_NetworkManager.scrptWebService.init("https://game-backend.example/missing", "YOUR_WEBSERVICE_KEY");
            Register(new[] { "bob@example.fr", "bob", "secret1", "secret1", "3", "5", "1990" });
            Assert.True((bool)Field(scrptForm, "bBlockedButton"));
            Until(() => scrptForm.lblError.text != string.Empty, 10, true);
            Assert.Equal(Language.Get("REGISTER_GENERIC_ERROR"), scrptForm.lblError.text);
        }

        [Fact]
        public void HighScoreReply_ListsTheTopSeparatorAndOwnRanks_HighlightsTheOwnRows_AndResetsTheNetworkOnSecurityError()
        {
            var account = NewAccount();
            ToHome();
            WebSignIn(account.sId);
            Send("Home", "OnBtnNextPageClicked");
            Send("Home2", "OnBtnHighScoreClicked");
            Until(() => !(bool)Field(Get<GUI_HighScore>("HighScore"), "bBlockedButton"), 10, true);
            // Score is 100 minus rank, so the account at rank 2 must show 98 pts.
            string sRow(string _sPseudo, int _iRank) { return "{\"pseudo\":\"" + _sPseudo + "\",\"score\":" + (100 - _iRank) + ",\"rank\":" + _iRank + "}"; }
            // The rank-3 row c is in both lists, so it must appear on both sides of the separator.
            Send("HighScore", "OnHighScoreReceived", JsonMapper.ToObject("{\"status\":\"success\",\"data\":{\"highscore\":[" + sRow("a", 1) + "," + sRow(account.sName, 2) + "," + sRow("c", 3) +
                "],\"highscore_others\":[" + sRow("c", 3) + "," + sRow("d", 4) + "," + sRow("e", 5) + "]}}"));
            Frames(0.02f);
            GUI_HighScoreWindow[] tRows = Get<UIGrid>("scrptGrid").gameObject.GetComponentsInChildren<GUI_HighScoreWindow>();
            Assert.Equal(new[] { "a", account.sName, "c", ".........................", "c", "d", "e" }, tRows.Select(r => r.lblName.text));
            Assert.Equal("98 pts", tRows[1].lblScore.text);
            // Red channel per row: 122 marks the own row, the separator is 243, and the rows after
            // it alternate 218 and 243 starting with 218.
            Assert.Equal(new[] { 218, 122, 218, 243, 218, 243, 218 }, tRows.Select(r => (int)System.Math.Round(r.sprtBg.color.r * 255)));
            // Each row must sit one grid cell below the one before.
            Assert.Equal(tRows[1].transform.localPosition.y - Get<UIGrid>("scrptGrid").cellHeight, tRows[2].transform.localPosition.y, 3);

            // A wrong key is set before the SecurityError reply arrives. Home2 must open, and a
            // later TestConnexion must still succeed, so handling that error resets the network
            // before the next call.
            GST_NetworkManager.scrptWebService.init("https://game-backend.example/webservice", "wrong key");
            Send("HighScore", "OnHighScoreReceived", JsonMapper.ToObject("{\"status\":\"error\",\"error\":{\"type\":\"SecurityError\",\"infos\":{\"errors\":[\"key\"]}}}"));
            Assert.NotNull(Named("Home2"));
            Receiver scrptReceiver = new GameObject("Receiver").AddComponent<Receiver>();
            Network.TestConnexion(scrptReceiver.gameObject, "OnReply");
            Until(() => scrptReceiver.reply != null, 10, true);
            Assert.Equal("success", ((JsonData)scrptReceiver.reply)["status"].ToString());
        }

        [Fact]
        public void Bonuses_AreClamped_StepTheSound_ResetWhenTheirSplitIsTampered_AndMakeTheScore()
        {
            ToHome();
            StartRun();
            GST_GameManager scrptGame = GameManager;
            scrptGame.StopPlayer();
            AI_Bonus Bonus(int _iValue, AdditionnalCollection.eBonusType _type)
            {
                AI_Bonus scrptBonus = new GameObject("bonus").AddComponent<AI_Bonus>();
                scrptBonus.iBonusValue = _iValue;
                scrptBonus.bonusType = _type;
                return scrptBonus;
            }
            UILabel lblCoins = Get<UILabel>("lblCoins");
            // Bonus values 1, 3 and -1 must add up to X3 on the label, as each value is clamped
            // before counting.
            scrptGame.AddBonus(Bonus(1, AdditionnalCollection.eBonusType.Coins));
            scrptGame.AddBonus(Bonus(3, AdditionnalCollection.eBonusType.Coins));
            scrptGame.AddBonus(Bonus(-1, AdditionnalCollection.eBonusType.Coins));
            Assert.Equal("X3", lblCoins.text);
            // Three more quick bonuses must take the sound index to 4. After a 0.25-second gap,
            // the next bonus starts it again at 0.
            for (int i = 0; i < 3; i++) scrptGame.AddBonus(Bonus(0, AdditionnalCollection.eBonusType.Coins));
            Assert.Equal(4, Field(scrptGame, "iCurBonusSoundIndice"));
            Frames(0.25f);
            scrptGame.AddBonus(Bonus(0, AdditionnalCollection.eBonusType.Coins));
            Assert.Equal(0, Field(scrptGame, "iCurBonusSoundIndice"));

            // Tampering with fCoinsThird makes the next coin start the count over, so one coin
            // reads X1.
            SetField(scrptGame, "fCoinsThird", 10f);
            scrptGame.AddBonus(Bonus(1, AdditionnalCollection.eBonusType.Coins));
            Assert.Equal("X1", lblCoins.text);
            // Likewise, two nonos of 2 followed by a zeroed fNonosTwoThirds must leave only the
            // last nono's 1.
            scrptGame.AddBonus(Bonus(2, AdditionnalCollection.eBonusType.Nonos));
            scrptGame.AddBonus(Bonus(2, AdditionnalCollection.eBonusType.Nonos));
            SetField(scrptGame, "fNonosTwoThirds", 0f);
            scrptGame.AddBonus(Bonus(1, AdditionnalCollection.eBonusType.Nonos));
            Assert.Equal(1, Field(scrptGame, "iNbNonos"));

            // With 10 coins, 5 nonos and 1000 of distance, ComputeScore must give 109.
            SetField(scrptGame, "iNbCoins", 10);
            SetField(scrptGame, "iNbNonos", 5);
            SetField(scrptGame, "iTotalDistance", 1000);
            Assert.Equal(109, Call(scrptGame, "ComputeScore"));
        }

        [Fact]
        public void Difficulty_StepsUpWithTheCreatedBlocks_AsTheTablesSay()
        {
            Launch();
            Frames(0.05f);
            GST_DifficultyManager scrptDifficulty = Object.FindObjectOfType<GST_DifficultyManager>();
            // Each block is both counted and applied. Blocks 1-15 give level 0, 16-25 level 1,
            // 26-40 level 2 and 41-45 level 3, straight blocks get that many obstacles, and intro
            // blocks never get any.
            scrptDifficulty.ReInit();
            Assert.Equal(0, scrptDifficulty.GetGlobaleDifficulty());
            for (int iBlock = 1; iBlock <= 45; iBlock++)
            {
                scrptDifficulty.BlockCreated();
                scrptDifficulty.UpdateDifficulty();
                int iExpected = iBlock <= 15 ? 0 : iBlock <= 25 ? 1 : iBlock <= 40 ? 2 : 3;
                Assert.Equal(0, scrptDifficulty.GetNbObstaclesPerBlock(AdditionnalCollection.eBlockType.Intro));
                Assert.Equal(iExpected, scrptDifficulty.GetNbObstaclesPerBlock(AdditionnalCollection.eBlockType.Straight));
                Assert.Equal(iExpected, scrptDifficulty.GetGlobaleDifficulty());
            }
        }

        [Fact]
        public void MalusStore_BuildsEachCombinationFromItsShares_AndPicksOnlyFromTheAskedDifficulty()
        {
            Launch();
            Frames(0.05f);
            GST_MalusStore scrptStore = Object.FindObjectOfType<GST_MalusStore>();
            // Indexed by difficulty: counts of size-1, size-2 and size-3 maluses, then of empty
            // slots. For example, difficulty 3 holds one size-1, one size-2 and two size-3
            // maluses; 12 combinations must exist.
            int[][] tExpected = { new[] { 4, 0, 0, 0 }, new[] { 2, 2, 0, 0 }, new[] { 1, 1, 1, 0 }, new[] { 1, 1, 2, 0 } };
            Assert.Equal(12, scrptStore.tMalusList.Length);
            foreach (AdditionnalCollection.MalusStoreArray combination in scrptStore.tMalusList)
            {
                int[] tCounts = new[] { 1, 2, 3 }.Select(iSize => combination.malus.Count(m => m != null && m.iCellSize == iSize)).Append(combination.malus.Count(m => m == null)).ToArray();
                Assert.Equal(tExpected[combination.iDifficulty], tCounts);
            }
            // i % 4 cycles through the four difficulties 30 times. The returned array must be, by
            // reference, the array of exactly one combination, and that combination must have the
            // asked difficulty.
            for (int i = 0; i < 30; i++)
            {
                AI_Malus[] tMalus = scrptStore.GetMalusListByDifficulty(i % 4);
                Assert.Equal(i % 4, scrptStore.tMalusList.Single(c => c.malus == tMalus).iDifficulty);
            }
        }

        [Fact]
        public void Pool_RefillsWhenEmpty_ByTypeOrName_AndGivesAnObjectFreedTwiceBackOnce()
        {
            Launch();
            Frames(1);
            GST_PoolManager scrptPool = GST_StaticFunctions.GetVariableStore().scrptPoolManager;
            // The second BLOCKI must be named BLOCKI_2. Freeing the first twice must hand it back
            // only once, so the next get creates BLOCKI_3, and the int overload gives BLOCKI_4.
            AI_GameElement scrptFirst = scrptPool.GetObject(GST_PoolManager.eObjectInPool.BLOCKI);
            AI_GameElement scrptSecond = scrptPool.GetObject(GST_PoolManager.eObjectInPool.BLOCKI);
            Assert.Equal("BLOCKI_2", scrptSecond.name);
            scrptPool.FreeObject(scrptFirst);
            scrptPool.FreeObject(scrptFirst);
            Assert.Same(scrptFirst, scrptPool.GetObject(GST_PoolManager.eObjectInPool.BLOCKI));
            Assert.Equal("BLOCKI_3", scrptPool.GetObject(GST_PoolManager.eObjectInPool.BLOCKI).name);
            Assert.Equal("BLOCKI_4", scrptPool.GetObject((int)GST_PoolManager.eObjectInPool.BLOCKI).name);

            // Getting by name follows the same numbering: after six gets of nono, the seventh must
            // be named nono_7.
            for (int i = 0; i < 6; i++) scrptPool.GetObject("nono");
            Assert.Equal("nono_7", scrptPool.GetObject("nono").name);
        }

        [Fact]
        public void Benchmark_StaysAtOneWhenSlow_AndDropsOneLevelWhenTheRateFalls()
        {
            // The slow launch, with 30 passed, must settle at quality 1.
            Launch(false, 30);
            Frames(0.1f);
            Until(() => Named("Loading") == null, 10);
            Assert.Equal(1, PlayerPrefs.GetInt("iQuality", -1));

            Launch();
            // Once the benchmark has reached 3, capturing at 30 frames per second must make it
            // drop one level and save 2.
            Until(() => PlayerPrefs.GetInt("iQuality", -1) == 3, 10);
            Time.captureFramerate = 30;
            Until(() => Named("Loading") == null, 10);
            Assert.Equal(2, PlayerPrefs.GetInt("iQuality", -1));
        }

        [Fact]
        public void Interstitials_SkipTheFirstLaunchPage_ThenShowIt_AndShowEveryThirdPlayAgain()
        {
            Launch();
            // The first launch-page request is skipped and later ones show; play-again shows on
            // every third request.
            Assert.Equal(new[] { false, true, true }, Enumerable.Range(0, 3).Select(i => InterstitialManager.Instance.ShowInterstitial(InterstitialManager.Location.LaunchPage, null)));
            Assert.Equal(new[] { false, false, true, false, false, true }, Enumerable.Range(0, 6).Select(i => InterstitialManager.Instance.ShowInterstitial(InterstitialManager.Location.PlayAgain, null)));
        }

        [Fact]
        public void AdHandlers_AllowAnAdEveryNthCall_AndOnceEnoughTimeHasPassed()
        {
            Launch();
            FrequencyAdvertisingHandler scrptFrequency = new GameObject("ads").AddComponent<FrequencyAdvertisingHandler>();
            scrptFrequency.numberOfCallBetweenAds = 3;
            // With 3 calls between ads, only calls 3 and 6 of six allow one.
            Assert.Equal(new[] { false, false, true, false, false, true }, Enumerable.Range(0, 6).Select(i => scrptFrequency.CanDisplayAd()));

            TimeAdvertisingHandler scrptTime = scrptFrequency.gameObject.AddComponent<TimeAdvertisingHandler>();
            scrptTime.secondsBetweenAds = 60;
            // A fresh time handler must allow an ad. After AdDisplayed, a 60-second gap blocks the
            // next one, and a 0-second gap allows it at once.
            Assert.True(scrptTime.CanDisplayAd());
            scrptTime.AdDisplayed();
            Assert.False(scrptTime.CanDisplayAd());
            scrptTime.secondsBetweenAds = 0;
            Assert.True(scrptTime.CanDisplayAd());
        }
    }
}
