/// <summary>
/// Lazily builds one shared set of user-facing error and loading texts. ConstString_Basic holds the
/// default Traditional Chinese strings as public fields, and each regional subclass replaces every
/// field in its constructor.
/// </summary>
public class ConstString
{
	static ConstString_Basic _Inst = null;

	public static ConstString_Basic Inst
	{
		get
		{
			if (_Inst == null)
				_Inst = CreateStrInstanceByArea();
			return _Inst;
		}
	}
	
	/// <summary>
	/// Returns the base set. A regional set is used only if this factory returns one of the
	/// subclasses.
	/// </summary>
	private static ConstString_Basic CreateStrInstanceByArea()
	{
		return new ConstString_Basic();
	}
}


public class ConstString_Basic
{
	public string ERRORTEXT_TITLE = "錯誤";
	public string ERRORTEXT_CONTENT_FTP = "FTP連接失敗，請確認網路狀況後，重新啟動遊戲！";
	public string ERRORTEXT_CONTENT_BINARY = "遊戲版本不符，請重新下載！";
	public string ERRORTEXT_CONTENT_LUA = "找不到對應資源檔，請洽客服人員！";
	public string ERRORTEXT_BUTTON = "確定";

	public string CheckingVersion = "確認遊戲版本...";
	/// <summary>
	/// Expects a fraction from 0 to 1, which {0:P} formats as a percentage. For example, 0.25
	/// becomes 25.00 %, with the exact layout depending on culture.
	/// </summary>
	public string GameLoading = "遊戲載入中... {0:P}";
}

public class ConstString_China : ConstString_Basic
{
	public ConstString_China()
	{
		ERRORTEXT_TITLE = "错误";
		ERRORTEXT_CONTENT_FTP = "FTP连接失败，请确认网络状况后，重新启动游戏！";
		ERRORTEXT_CONTENT_BINARY = "游戏版本不符，请重新下载！";
		ERRORTEXT_CONTENT_LUA = "找不到对应资源文件，请洽客服人员！";
		ERRORTEXT_BUTTON = "确认";
		CheckingVersion = "确认游戏版本...";
		GameLoading = "游戏载入中... {0:P}";
	}
}

public class ConstString_Thai : ConstString_Basic
{
	public ConstString_Thai()
	{
		ERRORTEXT_TITLE = "ผิดพลาด";
		ERRORTEXT_CONTENT_FTP = "ไม่สามารถเชื่อมต่อกับ FTP ได้ กรุณาตรวจสอบสถานะอินเตอร์เน็ตของท่านและเปิดเกมใหม่อีกครั้ง！";
		ERRORTEXT_CONTENT_BINARY = "เวอร์ชั่นของเกมไม่เหมาะสม กรุณาดาวน์โหลดใหม่อีกครั้ง！";
		ERRORTEXT_CONTENT_LUA = "ไม่พบไฟล์ที่ต้องการ กรุณาติดต่อแผนกบริการลูกค้า！";
		ERRORTEXT_BUTTON = "ตกลง";
		CheckingVersion = "ยืนยันเกมเวอร์ชั่น...";
		GameLoading = "กำลังโหลด... {0:P}";
	}
}
