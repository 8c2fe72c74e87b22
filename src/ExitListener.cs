using UnityEngine;

/// <summary>
/// 退出监听.
/// </summary>
public class ExitListener : AndroidJavaProxy
{
	/// <summary>
	/// 退出监听.
	/// </summary>
	public ExitListener() : base("com.magic.lib.ExitListener")
	{
	}

	/// <summary>
	/// 确定退出.
	/// </summary>
	public void onExit()
	{
		// The Java side calls this when the player confirms the exit prompt.
		MagicSingleton<MagicSdk>.Instance.Exit();
	}
	
	/// <summary>
	/// 取消退出.
	/// </summary>
	public void onNo()
	{
		Debug.Log("ExitListener no");
	}
}
