/*
 * Checks how UrlDefine derives its URLs from a single base URL, how it reports a URL read while
 * unset, and how each DataEyeCensus call is turned into an SDK call line in the log. The log lines
 * are compared in call order with their "Log: DataEye " prefix removed. The expected lines show
 * which item and currency names are mapped to other labels before they reach the SDK and which
 * pass through unchanged.
 */
using Game;
using Xunit;

namespace Game.Tests
{
    public class UrlDefineAndCensusTests
    {
        [Fact]
        public void SetAllUrlInfoSetsEveryUrlFromItsBase()
        {
            // The first three URLs are stored as given. The rest come from the base: the
            // dictionary file sits directly under it, and the other files sit under its "Android/"
            // folder.
            UrlDefine.SetAllUrlInfo("notice", "servers", "player", "http://h/");
            Assert.Equal(new string[] { "notice", "servers", "player", "http://h/", "http://h/dictionary_file.txt", "http://h/Android/",
                "http://h/Android/asset_bundle_version.txt", "http://h/Android/allScriptInGameObjectInfo.txt",
                "http://h/Android/allVariableInfo.txt", "http://h/Android/ButtonInGameObjectInfo.txt" },
                new string[] { UrlDefine.UrlSystemNotice, UrlDefine.UrlServerInfo, UrlDefine.PlayerVersionJsonUrl,
                UrlDefine.AssetBundleFileBaseBaseUrl, UrlDefine.UrlAssetBundleNameDic, UrlDefine.AssetBundleFileBaseUrl,
                UrlDefine.UrlAssetBundleVersion, UrlDefine.ScriptInGameObjectInfoFileUrl, UrlDefine.ScriptVariableInfoFileUrl,
                UrlDefine.ButtonInGameObjectInfoFileUrl });
        }

        [Fact]
        public void AUrlReadUnsetLogsAnError()
        {
            // An empty string counts as unset, just as null does. Each getter still returns the
            // stored value after logging its error.
            UrlDefine.SetAllUrlInfo(null, "", null, "");
            UrlDefine.UrlAssetBundleNameDic = "set";
            using (LogLines log = new LogLines())
            {
                Assert.Null(UrlDefine.UrlSystemNotice);
                Assert.Equal(string.Empty, UrlDefine.UrlServerInfo);
                Assert.Null(UrlDefine.PlayerVersionJsonUrl);
                Assert.Equal(string.Empty, UrlDefine.AssetBundleFileBaseBaseUrl);
                Assert.Equal("set", UrlDefine.UrlAssetBundleNameDic);
                // Five errors come from the five reads. The last one, which ends in "null2", is
                // expected even though the dictionary URL was assigned just before.
                Assert.Equal(new string[] { "Error: Error ! m_UrlSystemNotice is null !", "Error: Error ! m_UrlServerInfo is null !",
                    "Error: Error ! m_PlayerVersionJsonUrl is null !", "Error: Error ! m_AssetBundleFileBaseBaseUrl is null !",
                    "Error: Error ! m_AssetBundleFileBaseBaseUrl is null2 !" }, log);
            }
        }

        [Fact]
        public void EveryCensusCallReachesTheSdkWithItsMappedValues()
        {
            using (LogLines log = new LogLines())
            {
                DataEyeCensus.GAInit();
                DataEyeCensus.GALogin("acc");
                // A server of "Currently_Unknown" is treated as no server at all, so the call logs
                // the same one-argument login as the call above it.
                DataEyeCensus.GALogin("acc", "Currently_Unknown");
                DataEyeCensus.GALogin("acc", "s1");
                DataEyeCensus.GALogout();
                DataEyeCensus.GASetAccountType(DCAccountType.DC_QQ);
                DataEyeCensus.GASetServerID("s2");
                DataEyeCensus.GASetPlayerLevelNum(7);
                DataEyeCensus.GAAddTag("vip", "gold");
                DataEyeCensus.GARemoveTag("vip", "gold");
                DataEyeCensus.GAStartLevel("L1");
                DataEyeCensus.GAFinishLevel("L1");
                // A level failure with no reason is reported as "Currently Unknown".
                DataEyeCensus.GAFailLevel("L2");
                DataEyeCensus.GATaskBegin("T1", DCTaskType.DC_Daily);
                DataEyeCensus.GATaskEnd("T1");
                DataEyeCensus.GATaskFailed("T2", "timeout");
                // For purchases, the item types equip, gem, soul, potion and material and the
                // currencies coin and crystal are swapped for other labels. The type wing and the
                // currency gold pass through unchanged.
                DataEyeCensus.GABuyItem("i1", "equip", 1, 10, "coin", "shop");
                DataEyeCensus.GABuyItem("i2", "gem", 2, 20, "crystal", "shop");
                DataEyeCensus.GABuyItem("i3", "soul", 3, 30, "gold", "shop");
                DataEyeCensus.GABuyItem("i4", "potion", 4, 40, "coin", "shop");
                DataEyeCensus.GABuyItem("i5", "material", 5, 50, "coin", "shop");
                DataEyeCensus.GABuyItem("i6", "wing", 6, 60, "coin", "shop");
                // Get and consume pass "gem" through unchanged, unlike buy.
                DataEyeCensus.GAGetItem("i2", "gem", 1, "drop");
                DataEyeCensus.GAConsumeItem("i2", "gem", 1, "use");
                DataEyeCensus.GASetCoinNum(100, "coin");
                // Gain passes "coin" through unchanged, while lost maps coin and crystal and
                // leaves gold as it is.
                DataEyeCensus.GAGainCoin("quest", "coin", 5, 105);
                DataEyeCensus.GAConsumeCoin("shop", "coin", 5, 100);
                DataEyeCensus.GAConsumeCoin("shop", "crystal", 1, 9);
                DataEyeCensus.GAConsumeCoin("shop", "gold", 1, 9);
                DataEyeCensus.GAPaymentSuccess("o1", "iap1", 6.5, "CNY", "alipay");
                DataEyeCensus.GAEvent("e1", "open");
                // Exit logs a logout followed by the kill-process report, so it appears as two
                // lines at the end of the expected list.
                DataEyeCensus.GAExit();
                Assert.Equal(new string[] {
                    "DCAgent.initWithAppIdAndChannelId(YOUR_DATAEYE_APP_ID, YOUR_CHANNEL_ID)",
                    "DCAccount.login(acc)", "DCAccount.login(acc)", "DCAccount.login(acc, s1)", "DCAccount.logout()",
                    "DCAccount.setAccountType(DC_QQ)", "DCAccount.setGameServer(s2)", "DCAccount.setLevel(7)",
                    "DCAccount.addTag(vip, gold)", "DCAccount.removeTag(vip, gold)",
                    "DCLevels.begin(L1)", "DCLevels.complete(L1)", "DCLevels.fail(L2, Currently Unknown)",
                    "DCTask.begin(T1, DC_Daily)", "DCTask.complete(T1)", "DCTask.fail(T2, timeout)",
                    "DCItem.buy(i1, 装备, 1, 10, 金币, shop)", "DCItem.buy(i2, 宝石, 2, 20, 钻石, shop)",
                    "DCItem.buy(i3, 魂魄, 3, 30, gold, shop)", "DCItem.buy(i4, 药水, 4, 40, 金币, shop)",
                    "DCItem.buy(i5, 材料, 5, 50, 金币, shop)", "DCItem.buy(i6, wing, 6, 60, 金币, shop)",
                    "DCItem.get(i2, gem, 1, drop)", "DCItem.consume(i2, gem, 1, use)",
                    "DCCoin.setCoinNum(100, coin)", "DCCoin.gain(quest, coin, 5, 105)", "DCCoin.lost(shop, 金币, 5, 100)",
                    "DCCoin.lost(shop, 钻石, 1, 9)", "DCCoin.lost(shop, gold, 1, 9)",
                    "DCVirtualCurrency.paymentSuccess(o1, iap1, 6.5, CNY, alipay)", "DCEvent.onEvent(e1, open)",
                    "DCAccount.logout()", "DCAgent.onKillProcessOrExit()" },
                    log.ConvertAll(l => l.Replace("Log: DataEye ", "")));
            }
        }
    }
}
