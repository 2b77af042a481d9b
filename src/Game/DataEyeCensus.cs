/*
 * Most methods forward their arguments to a single DataEye call. The exceptions are GAExit, which
 * makes two calls, GABuyItem and GAConsumeCoin, which swap known item or currency codes for
 * Chinese labels first, and GALogin, which picks an overload from its default argument.
 */
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Static wrappers that forward game events to the DataEye SDK classes (DCAgent, DCAccount,
    /// DCLevels, DCTask, DCItem, DCCoin, DCVirtualCurrency, DCEvent).
    /// </summary>
    public class DataEyeCensus : MonoBehaviour
    {
        // 设置关卡开始
        public static void GAStartLevel(string _name)
        {
            DCLevels.begin(_name);
        }

        // 设置关卡完成
        public static void GAFinishLevel(string _name)
        {
            DCLevels.complete(_name);
        }
        //设置关卡失败
        public static void GAFailLevel(string _name)
        {
            // The failure reason is always this fixed text, and the caller cannot supply one.
            DCLevels.fail(_name, "Currently Unknown");
        }
        //设置自定义分析事件
        public static void GAEvent(string eventid, string eventname)
        {
            DCEvent.onEvent(eventid, eventname);
        }
        //初始化Account with appkey 和channel
        public static void GAInit()
        {
            string appkey = "YOUR_DATAEYE_APP_ID";
            string channelId = "YOUR_CHANNEL_ID";

            DCAgent.getInstance().initWithAppIdAndChannelId(appkey, channelId);//初始化账户系统   
        }

        // 设置账户登录
        public static void GALogin(string accountId, string gameServer = "Currently_Unknown")
        {           
            // The default value acts as a sentinel. When it is left unchanged, or a caller passes
            // the same text, the one-argument login is used and no server is sent.
            if ("Currently_Unknown" == gameServer)
            {
                DCAccount.login(accountId);
            }
            else
            {
                DCAccount.login(accountId, gameServer);
            }
        }

        // 注销账户
        public static void GALogout()
        {
            DCAccount.logout();//离线
        }

        //退出游戏自动下线
        public static void GAExit()
        {
            DCAccount.logout();
            // Logout is sent before the exit notice.
            DCAgent.onKillProcessOrExit(); // 关闭进程或者退出程序
        }

        //设置账户类型
        public static void GASetAccountType(DCAccountType accountType)
        {
            DCAccount.setAccountType(accountType);
        }
        //设置服务器id
        public static void GASetServerID(string serverId)
        {
            DCAccount.setGameServer(serverId);
        }
        //设置账户等级
        public static void GASetPlayerLevelNum(int nLevelNum)
        {
            DCAccount.setLevel(nLevelNum);
        }
        //用户标记
        public static void GAAddTag(string tag, string subTag)
        {
            DCAccount.addTag(tag, subTag);
        }
        //用户删除标记
        public static void GARemoveTag(string tag, string subTag){
            DCAccount.removeTag(tag, subTag);
        }
        //任务开始
        public static void GATaskBegin(string taskId, DCTaskType type)
        {
            DCTask.begin(taskId, type);
        }
        //任务结束
        public static void GATaskEnd(string taskId)
        {
            DCTask.complete(taskId);
        }
        //任务失败
        public static void GATaskFailed(string taskId, string reason)
        {
            DCTask.fail(taskId, reason);
        }

        public static void GABuyItem(string itemId, string itemType, int itemCnt, int vituralCurrency, string currencyType, string consumePoint)
        {
            // Codes other than the five listed, such as 'ring', pass through unchanged. Matching
            // is exact and case-sensitive, so 'Equip' is not mapped.
            string _itemType = itemType;
            if ("equip" == itemType)
                _itemType = "装备";
            else if ("gem" == itemType)
                _itemType = "宝石";
            else if ("soul" == itemType)
                _itemType = "魂魄";
            else if ("potion" == itemType)
                _itemType = "药水";
            else if ("material" == itemType)
                _itemType = "材料";


            // Only 'coin' and 'crystal' are relabelled; any other currency text is sent as given.
            string _currencyType = currencyType;
            if ("coin" == currencyType)
                _currencyType = "金币";
            else if ("crystal" == currencyType)
                _currencyType = "钻石";


            DCItem.buy(itemId, _itemType, itemCnt, vituralCurrency, _currencyType, consumePoint); //购买
        }
        public static void GAGetItem(string itemId, string itemType, int itemCnt, string reason)
        {
            // itemType is sent raw here and in GAConsumeItem, so an item reported as 'equip' by
            // these calls appears under the mapped label when it comes through GABuyItem.
            DCItem.get(itemId, itemType, itemCnt, reason); //获取
        }
        public static void GAConsumeItem(string itemId, string itemType, int itemCnt, string reason)
        {
            DCItem.consume(itemId, itemType, itemCnt, reason); //消耗掉
        }

        //设置虚拟币数量
        public static void GASetCoinNum(long coinNum, string coinType)
        {
            // coinType is forwarded unchanged here and in GAGainCoin, while GAConsumeCoin maps
            // 'coin' and 'crystal'. Gains and losses of one currency can therefore carry different
            // type names.
            DCCoin.setCoinNum(coinNum, coinType);
        }

        //虚拟币的增加情况
        public static void GAGainCoin(string reason, string coinType, long gain, long left)
        {
            DCCoin.gain(reason, coinType, gain, left);
        }
        //虚拟币的减少情况
        public static void GAConsumeCoin(string reason, string coinType, long lost, long left)
        {
            string _coinType = coinType;
            if ("coin" == coinType)
                _coinType = "金币";
            else if ("crystal" == coinType)
                _coinType = "钻石";
            DCCoin.lost(reason, _coinType, lost, left);
        }

        // 充值成功
        public static void GAPaymentSuccess(string orderId, string iapId, double currencyAmount, string currencyType, string paymentType)
        {
            DCVirtualCurrency.paymentSuccess(orderId, iapId, currencyAmount, currencyType, paymentType);
        }
    }
}
