using System.Security.Cryptography;
using System.Security.Authentication.ExtendedProtection;

/// <summary>
/// 订阅级别
/// </summary>
public enum DCReportMode{
	/// <summary>
	/// DC_AFTER_LOGIN takes the next value, 2, because DC_DEFAULT is 1.
	/// </summary>
	DC_DEFAULT	= 1,					///< 调用init后不做任何处理
	DC_AFTER_LOGIN 				///< 登录后进行匿名帐号登录
}


/// <summary>
/// 帐号类别
/// </summary>
public enum DCAccountType{
    /// <summary>
    /// Every value is explicit, and DC_Type1 to DC_Type10 take 6 to 15.
    /// </summary>
    DC_Anonymous = 0,			
    DC_Registered = 1,			
    DC_SianWeibo = 2,			
    DC_QQ = 3,			
    DC_TencentWeibo = 4,			
    DC_ND91 = 5,			
    DC_Type1 = 6,			 
    DC_Type2 = 7,			
    DC_Type3 = 8,			
    DC_Type4 = 9,			
    DC_Type5 = 10,			
    DC_Type6 = 11,			
    DC_Type7 = 12,			
    DC_Type8 = 13,			
    DC_Type9 = 14,			
    DC_Type10 = 15,	

    
}


/// <summary>
/// 性别
/// </summary>
public enum DCGender{
	/// <summary>
	/// 0 is the default for an unset DCGender field.
	/// </summary>
	DC_UNKNOWN	= 0,
	DC_MALE		= 1,					///< 男性
	DC_FEMALE	= 2						///< 女性
}


/// <summary>
/// 任务类型
/// </summary>
public enum DCTaskType{
	DC_GuideLine		= 1,			///< 新手引导
	DC_MainLine			= 2,			///< 主线任务
	DC_BranchLine		= 3,			///< 支线任务
	DC_Daily			= 4,			///< 日常任务
	DC_Activity			= 5,			///< 活动任务
	DC_Other			= 6				///< 其它任务
}
