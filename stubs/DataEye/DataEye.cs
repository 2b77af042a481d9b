// Stand-in for the DataEye analytics SDK: each report is written, with its class, call and values,
// through Debug.Log, and nothing is sent.
using UnityEngine;

public class DCAgent
{
    static readonly DCAgent s_Instance = new DCAgent();

    public static DCAgent getInstance()
    {
        return s_Instance;
    }

    public void initWithAppIdAndChannelId(string appId, string channelId)
    {
        Report("DCAgent.initWithAppIdAndChannelId", appId, channelId);
    }

    public static void onKillProcessOrExit()
    {
        Report("DCAgent.onKillProcessOrExit");
    }

    internal static void Report(string call, params object[] values)
    {
        Debug.Log("DataEye " + call + "(" + string.Join(", ", values) + ")");
    }
}

public class DCAccount
{
    public static void login(string accountId)
    {
        DCAgent.Report("DCAccount.login", accountId);
    }

    public static void login(string accountId, string gameServer)
    {
        DCAgent.Report("DCAccount.login", accountId, gameServer);
    }

    public static void logout()
    {
        DCAgent.Report("DCAccount.logout");
    }

    public static void setAccountType(DCAccountType accountType)
    {
        DCAgent.Report("DCAccount.setAccountType", accountType);
    }

    public static void setGameServer(string gameServer)
    {
        DCAgent.Report("DCAccount.setGameServer", gameServer);
    }

    public static void setLevel(int level)
    {
        DCAgent.Report("DCAccount.setLevel", level);
    }

    public static void addTag(string tag, string subTag)
    {
        DCAgent.Report("DCAccount.addTag", tag, subTag);
    }

    public static void removeTag(string tag, string subTag)
    {
        DCAgent.Report("DCAccount.removeTag", tag, subTag);
    }
}

public class DCLevels
{
    public static void begin(string levelId)
    {
        DCAgent.Report("DCLevels.begin", levelId);
    }

    public static void complete(string levelId)
    {
        DCAgent.Report("DCLevels.complete", levelId);
    }

    public static void fail(string levelId, string failReason)
    {
        DCAgent.Report("DCLevels.fail", levelId, failReason);
    }
}

public class DCTask
{
    public static void begin(string taskId, DCTaskType type)
    {
        DCAgent.Report("DCTask.begin", taskId, type);
    }

    public static void complete(string taskId)
    {
        DCAgent.Report("DCTask.complete", taskId);
    }

    public static void fail(string taskId, string reason)
    {
        DCAgent.Report("DCTask.fail", taskId, reason);
    }
}

public class DCItem
{
    public static void buy(string itemId, string itemType, int itemCount, int virtualCurrency, string currencyType, string consumePoint)
    {
        DCAgent.Report("DCItem.buy", itemId, itemType, itemCount, virtualCurrency, currencyType, consumePoint);
    }

    public static void get(string itemId, string itemType, int itemCount, string reason)
    {
        DCAgent.Report("DCItem.get", itemId, itemType, itemCount, reason);
    }

    public static void consume(string itemId, string itemType, int itemCount, string reason)
    {
        DCAgent.Report("DCItem.consume", itemId, itemType, itemCount, reason);
    }
}

public class DCCoin
{
    public static void setCoinNum(long coinNum, string coinType)
    {
        DCAgent.Report("DCCoin.setCoinNum", coinNum, coinType);
    }

    public static void gain(string reason, string coinType, long gain, long left)
    {
        DCAgent.Report("DCCoin.gain", reason, coinType, gain, left);
    }

    public static void lost(string reason, string coinType, long lost, long left)
    {
        DCAgent.Report("DCCoin.lost", reason, coinType, lost, left);
    }
}

public class DCVirtualCurrency
{
    public static void paymentSuccess(string orderId, string iapId, double currencyAmount, string currencyType, string paymentType)
    {
        DCAgent.Report("DCVirtualCurrency.paymentSuccess", orderId, iapId, currencyAmount, currencyType, paymentType);
    }
}

public class DCEvent
{
    public static void onEvent(string eventId, string eventName)
    {
        DCAgent.Report("DCEvent.onEvent", eventId, eventName);
    }
}
