// Stand-in for the Facebook sign-in service (not rebuilt): nobody is signed in, so there is no
// token and no gifts, and unlock calls do nothing.
public class FacebookController
{
	private static FacebookController _instance;
	public static FacebookController Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new FacebookController();
			}
			return _instance;
		}
	}

	public void GetActualGifts()
	{
	}

	public void DoUnlockZoneCall(int zone)
	{
	}

	public string GetAccessToken()
	{
		return string.Empty;
	}
}
