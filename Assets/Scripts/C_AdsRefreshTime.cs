/// <summary>The ad-timing server's reply: msg is "successfully" when data holds the timings in seconds.</summary>
public class C_AdsRefreshTime
{
    public string msg;
    public C_AdsRefreshTimeData data;
}

public class C_AdsRefreshTimeData
{
    public int nativeNextTime;
    public int nativeRefTime;
    public int nativeCloseButtRange;
}
