/*
 * Drives the scene scripts through the Launcher and Host test doubles and checks what each one
 * leaves behind in static fields, active objects, camera position and the captured log. Most tests
 * start from Host.Reset or Launcher.NewStart so that static state from earlier tests does not leak
 * in. Work scheduled for a frame, such as adding scripts or loading a level, only happens once
 * Host.Step runs.
 */
using System;
using System.Linq;
using Game;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The scripts that the engine calls, on the engine's stand-in.
    /// </summary>
    public class SceneScriptTests
    {
        /// <summary>
        /// Each case enables exactly one logo: 20001 shows UC, 20004 shows 360 and 20002 shows
        /// Baidu.
        /// </summary>
        [Theory]
        [InlineData("yltpp_20004version_", false, true, false)]
        [InlineData("yltpp_20002version_", false, false, true)]
        [InlineData("yltpp_20001version_", true, false, false)]
        public void ThePhonesChannelInfoSetsTheChannelAndShowsItsLogo(string channel, bool uc, bool logo360, bool baidu)
        {
            DownLoadSceneManager scene = Launcher.NewStart();
            // The padding around each field checks that parsing trims it, so " 7 " becomes "7".
            Host.ChannelInfo = " 7 | " + channel + " | android | uuid-1 ";
            // The channel info is pulled from the host here and passed on to the scene's setter,
            // which fills the four static fields asserted below.
            UrlDefine.CCJ_GetChannelID();
            Assert.Equal(new string[] { "7", channel, "android", "uuid-1" }, new string[] { DownLoadSceneManager.m_GameSDKChannelID,
                DownLoadSceneManager.m_GameChannelID, DownLoadSceneManager.m_DevicePlatform, DownLoadSceneManager.m_UUID });
            Assert.Equal(new bool[] { uc, logo360, baidu }, new bool[] { scene.m_Logo_UC.gameObject.activeSelf,
                scene.m_Logo_360.gameObject.activeSelf, scene.m_Logo_Baidu.gameObject.activeSelf });
        }

        [Fact]
        public void ChannelInfoWithoutFourFieldsChangesNothing()
        {
            DownLoadSceneManager scene = Launcher.NewStart();
            using (LogLines log = new LogLines())
            {
                // Only three fields are given, so the setter rejects the string after logging one
                // error.
                scene.JCC_SetChannelID("7|yltpp_20002version_|android");
                Assert.Equal(new string[] { "Error: Error in JCC_SetChannelID !" }, log);
            }
            // The channel ID stays empty and both the UC and Baidu logos stay active, so a
            // rejected string leaves the start-up state as it was.
            Assert.Equal(string.Empty, DownLoadSceneManager.m_GameChannelID);
            Assert.True(scene.m_Logo_UC.gameObject.activeSelf && scene.m_Logo_Baidu.gameObject.activeSelf);
        }

        [Fact]
        public void TheTrianglesSwitchBetweenTheChatListAndTheSingleLine()
        {
            DownLoadSceneManager scene = Launcher.NewStart();
            // The two handlers are opposites: one shows the chat list and hides the single line,
            // the other does the reverse.
            scene.OnSingleTriangleClicked();
            Assert.True(scene.m_ChatList.gameObject.activeSelf);
            Assert.False(scene.m_NotifySingle.gameObject.activeSelf);
            scene.OnChatListTriangleClicked();
            Assert.False(scene.m_ChatList.gameObject.activeSelf);
            Assert.True(scene.m_NotifySingle.gameObject.activeSelf);
        }

        [Fact]
        public void QuitReportsTheExitThenQuits()
        {
            DownLoadSceneManager scene = Launcher.NewStart();
            using (LogLines log = new LogLines())
            {
                // The handler is reached through SendMessage, as a UI click would reach it. The
                // logout report must come before the exit report, and the quit request comes after
                // both.
                scene.gameObject.SendMessage("OnQuitClicked", scene.gameObject);
                Assert.Equal(new string[] { "Log: DataEye DCAccount.logout()", "Log: DataEye DCAgent.onKillProcessOrExit()" }, log);
            }
            Assert.True(Host.QuitRequested);
        }

        [Fact]
        public void AddScriptsAddsTheNamedScriptsOfTheLoadedAssemblyAndSkipsUnknownOnes()
        {
            Host.Reset();
            // Script names are looked up in this assembly by their name under the Game namespace,
            // as the "Game.NoSuchScript" error shows.
            DownLoadSceneManager.m_assembly = typeof(LoadAssetsSync).Assembly;
            GameObject go = new GameObject("Scripts");
            go.AddComponent<AddScriptsToSceneObjectFromDll>().m_ScriptsToAdd = new string[] { "NoSuchScript", "LoadAssetsSync" };
            using (LogLines log = new LogLines())
            {
                // Scripts are added during the first step, not when the component is added.
                Host.Step(0.1f);
                // The unknown name logs an error but does not stop the loop, so LoadAssetsSync,
                // which comes after it, is still added.
                Assert.Equal("Error: Can not Get Type Game.NoSuchScript", log.First());
            }
            Assert.NotNull(go.GetComponent<LoadAssetsSync>());
        }

        [Fact]
        public void AddScriptsWithoutALoadedAssemblyAddsNothing()
        {
            Host.Reset();
            DownLoadSceneManager.m_assembly = null;
            GameObject go = new GameObject("Scripts");
            go.AddComponent<AddScriptsToSceneObjectFromDll>().m_ScriptsToAdd = new string[] { "LoadAssetsSync" };
            using (LogLines log = new LogLines())
            {
                Host.Step(0.1f);
                // A null assembly gives one error for the whole list rather than one per name.
                Assert.Equal(new string[] { "Error: assembly is null !" }, log);
            }
            Assert.Null(go.GetComponent<LoadAssetsSync>());
        }

        [Fact]
        public void AShakeMovesTheMainCameraForItsDurationThenPutsItBack()
        {
            Host.Reset();
            GameObject camera = new GameObject("Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            camera.transform.position = new Vector3(1, 2, -10);
            PerlinShake shake = camera.AddComponent<PerlinShake>();
            // Setting test starts a shake on the next frame, and the flag is cleared when the
            // shake begins.
            shake.test = true;
            Host.Step(0.1f);
            Vector3 moved = camera.transform.position;
            Assert.NotEqual(new Vector3(1, 2, -10), moved);
            // The bound is on absolute x and y, not on the offset from (1, 2), so the shaken
            // position stays within magnitude of the origin while z keeps its -10.
            Assert.True(Math.Abs(moved.x) <= shake.magnitude && Math.Abs(moved.y) <= shake.magnitude && moved.z == -10);
            Assert.False(shake.test);
            // The shake is still going after four more frames and has put the camera back by the
            // sixth.
            Launcher.Frames(4);
            Assert.NotEqual(new Vector3(1, 2, -10), camera.transform.position);
            Launcher.Frames(2);
            Assert.Equal(new Vector3(1, 2, -10), camera.transform.position);
        }

        [Fact]
        public void NoiseIsTheSameForTheSamePointSmoothAndWithinZeroToOne()
        {
            // 400 samples at x steps of 0.05 cover x from 0 to 19.95, with y and z held fixed.
            float[] values = Enumerable.Range(0, 400).Select(i => Util.Noise.GetNoise(i * 0.05, 0.3, 0.7)).ToArray();
            Assert.Equal(values[123], Util.Noise.GetNoise(123 * 0.05, 0.3, 0.7));
            Assert.All(values, v => Assert.InRange(v, 0f, 1f));
            // The spread must exceed 0.3, so the noise is not flat, while each neighbouring pair
            // must differ by less than 0.1, so it is smooth.
            Assert.True(values.Max() - values.Min() > 0.3f);
            Assert.All(values.Skip(1).Zip(values, (a, b) => Math.Abs(a - b)), step => Assert.True(step < 0.1f));
        }

        [Fact]
        public void HudRootRecordsItsGameObject()
        {
            Host.Reset();
            GameObject ui = new GameObject("UI Root");
            ui.AddComponent<HUDRoot>();
            // HUDRoot keeps its game object in a static field as soon as the component is added.
            Assert.Same(ui, HUDRoot.go);
        }

        [Fact]
        public void LongLiveKeepsItsGameObjectAcrossALevelLoad()
        {
            Host.Reset();
            GameObject kept = new GameObject("Kept") { tag = "Kept" };
            kept.AddComponent<LongLive>();
            new GameObject("Gone") { tag = "Gone" };
            // The level change takes effect only on the following step, and LongLive is what
            // spares the tagged object from it.
            Application.LoadLevel("Next");
            Host.Step(0.1f);
            Assert.Equal("Next", Host.LoadedLevel);
            Assert.Same(kept, GameObject.FindGameObjectWithTag("Kept"));
            Assert.Null(GameObject.FindGameObjectWithTag("Gone"));
        }
    }
}
