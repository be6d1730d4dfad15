/// <summary>
/// Holds one purchasable item's id alongside its Google Play and App Store product ids.
/// </summary>
public class IAPObject{
	
	public string id;
	public string googleplayid;
	public string appstoreid;
	
	public IAPObject(string p_id, string p_googleplayid, string p_appstoreid)
	{
		id = p_id;
		googleplayid = p_googleplayid;
		appstoreid = p_appstoreid;
	}
}
