/*
 * Each test drives the game scene from launch through one player task and checks what results:
 * loading and the quality benchmark, home and the launch ad, a run, pause, the second home page,
 * high scores, registration, server calls, sharing, boosts, interstitials, cheat detection, fading
 * and the tutorial. All scene access goes through the statically imported World helpers: objects
 * are found by name, sent UI messages, advanced with Frames, or awaited with Until under a time
 * limit. Tests that touch the server first create their own account with NewAccount and sign it
 * in, so balances and scores belong to that test alone.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Facebook.Unity;
using GoogleMobileAds.Api;
using LitJson;
using UnityEngine;
using Xunit;
using static Game.Tests.World;

namespace Game.Tests
{
    /// <summary>One test a job, through the scene as the player builds it.</summary>
    public class JobTests
    {
        [Fact]
        public void Benchmark_MeasuresBehindTheLoadingScreen_SavesTheLevel_AndALaterLaunchReusesIt()
        {
            // The first launch must still show the loading screen shortly after start and drop it
            // within 10 seconds, having saved quality level 4 and set the camera's far clip plane
            // to 135.
            Launch();
            Frames(0.1f);
            Assert.NotNull(Named("Loading"));
            Until(() => Named("Loading") == null, 10);
            Assert.Equal(4, PlayerPrefs.GetInt("iQuality", -1));
            Assert.Equal(135, Camera.main.farClipPlane);

            // The second launch, with true, must skip the loading screen yet find the same saved
            // level, and the far clip plane there is 1000.
            Launch(true);
            Frames(0.1f);
            Assert.Null(Named("Loading"));
            Assert.Equal(4, PlayerPrefs.GetInt("iQuality", -1));
            Assert.Equal(1000, Camera.main.farClipPlane);
        }

        [Fact]
        public void Home_SkipsTheLaunchAdTheFirstTime_ThenShowsItAndGivesTheButtonsBack()
        {
            ToHome();
            Assert.NotNull(Named("m_RunButton"));
            Assert.NotNull(Named("m_FacebookConnectButton"));

            // On the second visit, with true, the run button is absent at first and must return
            // within 0.1 seconds, after the launch ad.
            ToHome(true);
            Assert.Null(Named("m_RunButton"));
            Frames(0.1f);
            Assert.NotNull(Named("m_RunButton"));
            Assert.NotNull(Named("m_FacebookConnectButton"));
        }

        [Fact]
        public void Run_GoesFromPlayThroughTheTrackToTheObstacle_AndPlaysAgain()
        {
            ToHome();
            StartRun();
            AI_Player scrptPlayer = GST_StaticFunctions.GetVariableStore().scrptPlayer;
            float fX = scrptPlayer.transform.position.x;
            // Holding left for 2 seconds must move the player 2 units left, compared to one
            // decimal place. The labels must show the distance as "N m" and the score as "N pts".
            Input.PressKey(KeyCode.LeftArrow);
            Frames(2);
            Assert.Equal(fX - 2, scrptPlayer.transform.position.x, 1);
            Assert.True(GameManager.GetTotalDistance() > 0);
            Assert.Equal(GameManager.GetTotalDistance() + " m", Get<UILabel>("lblDistance").text);
            Assert.Equal(GameManager.GetScore() + " pts", Get<UILabel>("lblScore").text);

            // The run must end within 200 seconds. By then the spline speed must exceed 20 * 0.8 +
            // 0.5 = 16.5, the coin label must not read X0, the pause button must be gone and Home
            // must be back.
            Until(() => GameManager.state == AdditionnalCollection.eGameState.EndGame, 200);
            Assert.True(scrptPlayer.GetComponent<AI_SplineFollower>().fSpeed > 20 * 0.8f + 0.5f);
            Assert.NotEqual("X0", Get<UILabel>("lblCoins").text);
            Assert.Null(Named("goBtnPause"));
            Assert.NotNull(Named("Home"));

            // Playing again must restart in Intro with the coin counter back at X0, then enter
            // Play within 3 seconds.
            Send("m_RunButton", "OnClick");
            Frames(0.05f);
            Assert.Equal(AdditionnalCollection.eGameState.Intro, GameManager.state);
            Assert.Equal("X0", Get<UILabel>("lblCoins").text);
            Until(() => GameManager.state == AdditionnalCollection.eGameState.Play, 3);
        }

        [Fact]
        public void PauseButton_StopsTheRun_AndResumesIt()
        {
            ToHome();
            StartRun();
            // Distance is read right after the first click, so the unchanged distance and a time
            // scale of 0 after a second prove the pause. The second click must bring back Play,
            // with the distance growing again.
            Send("goBtnPause", "OnClick");
            int iDistance = GameManager.GetTotalDistance();
            Frames(1);
            Assert.Equal(AdditionnalCollection.eGameState.Pause, GameManager.state);
            Assert.Equal(0, Time.timeScale);
            Assert.Equal(iDistance, GameManager.GetTotalDistance());

            Send("goBtnPause", "OnClick");
            Frames(1);
            Assert.Equal(AdditionnalCollection.eGameState.Play, GameManager.state);
            Assert.True(GameManager.GetTotalDistance() > iDistance);
        }

        [Fact]
        public void Home2_ShowsTheSavedNonosOffline_AndEscapeGoesBackThenQuits()
        {
            Launch();
            // The count is written after launch but before Home appears, with nobody signed in, so
            // the 7 on the next page must come from local saved data.
            EncryptedPlayerPrefs.SetInt("iNbNonos", 7);
            Until(() => Named("Home") != null);
            Assert.False(Network.GetIsLogged());
            Send("Home", "OnBtnNextPageClicked");
            Assert.Equal("7", Get<UILabel>("lblNonosAmount").text);

            // The first Escape leaves Home2 for Home without asking to quit; only a second Escape,
            // on Home, requests it.
            Input.PressKey(KeyCode.Escape);
            Frames(0.05f);
            Assert.Null(Named("Home2"));
            Assert.NotNull(Named("Home"));
            Assert.False(Application.isQuitRequested);
            Input.PressKey(KeyCode.Escape);
            Frames(0.05f);
            Assert.True(Application.isQuitRequested);
        }

        [Fact]
        public void HighScores_ComeFromTheServer_WithTheOwnRowAndSeparator_AndAnErrorGoesBackToHome2()
        {
            // The account starts at 900000 points, so its row should come first. The own row's
            // background has red 122/255, about 0.478, and a row of 25 dots is the separator.
            var account = NewAccount("\"_iScore\":\"900000\"");
            ToHome();
            WebSignIn(account.sId);
            Send("Home", "OnBtnNextPageClicked");
            Send("Home2", "OnBtnHighScoreClicked");
            UIGrid scrptGrid = Get<UIGrid>("scrptGrid");
            Until(() => scrptGrid.transform.childCount > 0, 10, true);

            GUI_HighScoreWindow scrptFirst = scrptGrid.transform.GetChild(0).GetComponent<GUI_HighScoreWindow>();
            Assert.Equal(account.sName, scrptFirst.lblName.text);
            Assert.Equal("900000 pts", scrptFirst.lblScore.text);
            Assert.Equal(122f / 255f, scrptFirst.sprtBg.color.r, 3);
            Assert.Contains(scrptGrid.gameObject.GetComponentsInChildren<GUI_HighScoreWindow>(), w => w.lblName.text == ".........................");

            // Switching to the distance board must replace the account's name in the first row.
            Send("HighScore", "OnSelectionChange", "distance");
            Until(() => Get<GUI_HighScoreWindow>("HighScoreWindow").lblName.text != account.sName, 10, true);

            // Re-initialising the shared web service with a wrong key makes the next board request
            // fail, which must close HighScore and bring back Home2.
            GST_NetworkManager.scrptWebService.init("https://game-backend.example/webservice", "wrong key");
            Send("HighScore", "OnSelectionChange", "score");
            Until(() => Named("Home2") != null, 10, true);
            Assert.Null(Named("HighScore"));
        }

        [Fact]
        public void Registration_ShowsServerRefusals_AndASuccessSignsThePlayerIn()
        {
            var account = NewAccount();
            ToHome();
            Send("Home", "OnBtnConnectClicked");
            GUI_Inscription scrptForm = Get<GUI_Inscription>("Inscription");
            // Sets every field, using the password secret1 and day 3 of 1990, submits, then waits
            // up to 10 seconds for either an error text or a signed-in state.
            void Fill(string _sPseudo, string _sMail, string _sMonth)
            {
                scrptForm.inputMail.text = _sMail;
                scrptForm.inputPseudo.text = _sPseudo;
                scrptForm.inputPass.text = scrptForm.inputPass2.text = "secret1";
                scrptForm.inputDateDay.text = "3";
                scrptForm.inputDateMonth.text = _sMonth;
                scrptForm.inputDateYear.text = "1990";
                Send("Inscription", "OnBtnRegisterClicked");
                Until(() => scrptForm.lblError.text != string.Empty || Network.GetIsLogged(), 10, true);
            }
            // The account's own name is already taken, and month 13 gives the birth-date refusal;
            // both messages come from the server's answer rather than the form's own checks.
            Fill(account.sName, "new" + account.sName + "@example.fr", "5");
            Assert.Equal(Language.Get("REGISTER_PSEUDO_ALREADY_USED"), scrptForm.lblError.text);
            Fill("new" + account.sName, "new" + account.sName + "@example.fr", "13");
            Assert.Equal(Language.Get("REGISTER_DATE_OF_BIRTH_INVALID"), scrptForm.lblError.text);

            // A new name with month 5 must succeed: Home returns, the player is signed in under
            // that pseudo, and the form is gone.
            Fill("new" + account.sName, "new" + account.sName + "@example.fr", "5");
            Until(() => Named("Home") != null, 10, true);
            Assert.True(Network.GetIsLogged());
            Assert.Equal("new" + account.sName, Network.GetUserPseudo());
            Assert.Null(Named("Inscription"));
        }

        [Fact]
        public void NetworkCalls_AnswerFromTheServer_WhatEarlierRequestsStored()
        {
            var account = NewAccount();
            ToHome();
            WebSignIn(account.sId);
            // Ask clears the receiver's reply, fires one request at it and waits up to 10 seconds
            // for the callback. AskJson only casts that reply to JsonData.
            Receiver scrptReceiver = new GameObject("Receiver").AddComponent<Receiver>();
            object Ask(Action<GameObject> _request)
            {
                scrptReceiver.reply = null;
                _request(scrptReceiver.gameObject);
                Until(() => scrptReceiver.reply != null, 10, true);
                return scrptReceiver.reply;
            }
            JsonData AskJson(Action<GameObject> _request)
            {
                return (JsonData)Ask(_request);
            }
            // The play id from StartGameDatas is stored so EndGameDatas reports that game. The
            // first end credits 120 billz, and sending the same end again must give GameError, so
            // a game is credited once.
            Data.sCurGameId = AskJson(go => Network.StartGameDatas(go, "OnReply"))["data"]["play_id"].ToString();
            Assert.Equal(120, (int)AskJson(go => Network.EndGameDatas(go, "OnReply", 120, 300, 4, 0, 150))["data"]["user_data"]["billz"]);
            Assert.Equal("GameError", AskJson(go => Network.EndGameDatas(go, "OnReply", 120, 300, 4, 0, 150))["error"]["type"].ToString());
            // Asking for the balance returns 120 and must also copy it into local saved data.
            Assert.Equal(120, (int)AskJson(go => Network.UpdateBillzAmount(go, "OnReply"))["data"]["billz"]);
            Assert.Equal(120, EncryptedPlayerPrefs.GetInt("iBillz"));

            // Buying the first boost takes the balance from 120 to 70. A second buy of it gives
            // BoostError, and paying it back restores 120.
            AI_Boost scrptBoost = Data.tBoosts[0];
            Assert.Equal(70, (int)AskJson(go => Network.BuyBoost(go, "OnReply", scrptBoost))["data"]["billz"]);
            Assert.Equal("BoostError", AskJson(go => Network.BuyBoost(go, "OnReply", scrptBoost))["error"]["type"].ToString());
            Assert.Equal(120, (int)AskJson(go => Network.PayBackBoost(go, "OnReply", scrptBoost))["data"]["billz"]);

            // GetPacksPrices answers false rather than JsonData, hence Ask instead of AskJson.
            Assert.Equal(false, Ask(go => Network.GetPacksPrices(go, "OnReply")));
            Assert.Equal("ok", AskJson(go => Network.TestConnexion(go, "OnReply"))["data"]["state"].ToString());
            Assert.True(AskJson(go => Network.GetTournamentData(go, "OnReply"))["data"]["tournament"].Count > 0);
            // The first share adds 50 (120 to 170); the second leaves 170, so only one share is
            // rewarded.
            Assert.Equal(170, (int)AskJson(go => Network.GameSharedOnFacebook(go, "OnReply", "1"))["data"]["billz"]);
            Assert.Equal(170, (int)AskJson(go => Network.GameSharedOnFacebook(go, "OnReply", "1"))["data"]["billz"]);
        }
        [Fact]
        public void FacebookConnect_AfterARun_LogsIn_SharesTheRun_AndTheServerRewardsTheFirstShareOnly()
        {
            var account = NewAccount();
            ToHome();
            WebSignIn(account.sId);
            StartRun();
            Until(() => GameManager.state == AdditionnalCollection.eGameState.EndGame, 200);
            // Expected balance after sharing: the run's coins, read from the private iNbCoins
            // field once the run has ended, plus the 50 share reward.
            int iRewarded = (int)Field(GameManager, "iNbCoins") + 50;
            GST_ShareManager scrptShare = GST_StaticFunctions.GetShareManager();
            GameObject goButton = Named("m_FacebookConnectButton");
            // Each click must hide the button and start the share event, which must clear within 1
            // second with the player logged in. Once Home unblocks, both the local and the server
            // balance must equal iRewarded.
            void Share()
            {
                Send("m_FacebookConnectButton", "OnClick");
                Assert.Null(Named("m_FacebookConnectButton"));
                Assert.NotNull(Field(scrptShare, "evtFacebookShare"));
                Until(() => Field(scrptShare, "evtFacebookShare") == null, 1);
                Assert.True(FB.IsLoggedIn);
                Until(() => !(bool)Field(Get<GUI_Home>("Home"), "bBlockedButton"), 10, true);
                Assert.Equal(iRewarded, EncryptedPlayerPrefs.GetInt("iBillz"));
                Assert.Equal(iRewarded, (int)Api("GetBillzAction", "{}", account.sToken)["data"]["billz"]);
            }
            Share();
            // After logging out and showing the button again, a second share must leave the same
            // balance.
            FB.LogOut();
            goButton.SetActive(true);
            Share();
        }

        [Fact]
        public void BoostsHeldOnTheServer_ShowInTheNextRun_DoubleTheCoins_CountOnceUsed_AndAreGoneAfter()
        {
            // A billz_x2 boost is bought through the API before sign-in, so the run must start
            // with the boost sprite and count a single coin as X2.
            var account = NewAccount("\"_iNbCoins\":\"100\"");
            Api("BuyBoostAction", "{\"item\":\"billz_x2\"}", account.sToken);
            ToHome();
            WebSignIn(account.sId);
            StartRun();
            Assert.Equal("boost_billz", Get<UISprite>("sprtBillz").spriteName);
            GameManager.AddBonus(new GameObject("coin").AddComponent<AI_Bonus>());
            Assert.Equal("X2", Get<UILabel>("lblCoins").text);
            // Two clicks on the boost icon must count as one used boost.
            Send("BoostIcone", "OnClick");
            Send("BoostIcone", "OnClick");
            Assert.Equal(1, Field(GameManager, "iNbUsedBoost"));

            // After the run, no bought boost may remain locally and the balance must rise above 50
            // within 10 seconds. A fresh sign-in on the server must also list no boosts.
            Until(() => GameManager.state == AdditionnalCollection.eGameState.EndGame, 200);
            Assert.Empty(Data.GetAllBoughtBoost());
            Until(() => EncryptedPlayerPrefs.GetInt("iBillz") > 50, 10, true);
            Assert.Equal(0, Api("SignInAction", "{\"login\":\"" + account.sName + "\",\"password\":\"secret1\"}")["data"]["user_data"]["boosts"].Count);
        }

        [Fact]
        public void Interstitial_IsShownOnceLoaded_AndEndsWhenClosedOrWhenItFailsToLoad()
        {
            Launch();
            int iEnded = 0;
            // The launch-page flag is set first. The ad must not have ended after 0.02 seconds and
            // must have ended exactly once by 0.04.
            EncryptedPlayerPrefs.SetInt("ShowInterstitialLaunchPage", 1);
            Assert.True(InterstitialManager.Instance.ShowInterstitial(InterstitialManager.Location.LaunchPage, () => iEnded++));
            Frames(0.02f);
            Assert.Equal(0, iEnded);
            Frames(0.02f);
            Assert.Equal(1, iEnded);

            // With loads forced to fail, the count must still reach 2 within 0.05 seconds, so a
            // failed load also ends the ad.
            InterstitialAd.bFailLoads = true;
            InterstitialManager.Instance.ShowInterstitial(InterstitialManager.Location.LaunchPage, null);
            Frames(0.05f);
            Assert.Equal(2, iEnded);
        }

        [Fact]
        public void CheatDetection_StopsTheRunner_WhenGameTimeRunsAheadOfTheClock()
        {
            ToHome();
            StartRun();
            AI_SplineFollower scrptFollower = GST_StaticFunctions.GetVariableStore().scrptPlayer.GetComponent<AI_SplineFollower>();
            // Steps the player loop by hand, sleeping 8 ms of real time per step, until the
            // follower flags cheating or 15 seconds pass. Afterwards the distance must stay
            // unchanged for a second while the state remains Play, so the runner stops without
            // ending the game.
            Stopwatch sw = Stopwatch.StartNew();
            while (!(bool)Field(scrptFollower, "bIsCheating") && sw.Elapsed.TotalSeconds < 15)
            {
                PlayerLoop.Step();
                Thread.Sleep(8);
            }
            int iDistance = GameManager.GetTotalDistance();
            Frames(1);
            Assert.Equal(iDistance, GameManager.GetTotalDistance());
            Assert.Equal(AdditionnalCollection.eGameState.Play, GameManager.state);
        }

        [Fact]
        public void FadeToBlack_GoesIn_Stays_GoesOut_AndDestroysItself()
        {
            ToHome();
            // Half a second each to go in, stay and go out: alpha 0.5 at 0.25 s, 1 at 0.75 s, 0.5
            // at 1.25 s, and the object gone by 1.55 s.
            UnityEngine.Object.FindObjectOfType<GST_InGameMenu>().FadeToBlack(0.5f, 0.5f, 0.5f);
            UISprite sprtOverlay = Get<UISprite>("sprtOverlay");
            Frames(0.25f);
            Assert.Equal(0.5f, sprtOverlay.color.a, 1);
            Frames(0.5f);
            Assert.Equal(1f, sprtOverlay.color.a, 1);
            Frames(0.5f);
            Assert.Equal(0.5f, sprtOverlay.color.a, 1);
            Frames(0.3f);
            Assert.Null(Named("FadeToBlack"));
        }

        [Fact]
        public void TutorialLastStep_EndsTheTutorial_AndGivesThePlayerBackToTheIntro()
        {
            ToHome();
            StartRun();
            // The tutorial flag is raised and the pause button hidden first, so a cleared flag and
            // a visible button prove the End step ran.
            PlayerPrefs.SetInt("bNeedTutorial", 1);
            GST_StaticFunctions.GetVariableStore().scrptInGameMenu.HideButtonPause();
            GameObject goStep = new GameObject("Step");
            // The trigger box sits at the player's position, so the End step must fire within the
            // next 0.05 seconds.
            goStep.transform.position = GST_StaticFunctions.GetVariableStore().scrptPlayer.transform.position;
            goStep.AddComponent<BoxCollider>().isTrigger = true;
            goStep.AddComponent<AI_TutorialStep>().tutorialStep = AdditionnalCollection.eTutorialStep.End;
            Frames(0.05f);
            Assert.Equal(0, PlayerPrefs.GetInt("bNeedTutorial", 1));
            Assert.NotNull(Named("goBtnPause"));
            // About 1.1 seconds later the game must be back in Intro.
            Frames(1.1f);
            Assert.Equal(AdditionnalCollection.eGameState.Intro, GameManager.state);
        }
    }
}
