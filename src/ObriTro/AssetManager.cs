/*
 * Defines asset bundle names as string constants, plus two wrappers that expose an asset load
 * through GetAsset and IsDone. LoadAssetOperationFull starts an asynchronous load from a bundle in
 * its constructor; callers poll IsDone and then call GetAsset, which returns null until the
 * request finishes. LoadAssetOperationSimulation needs no bundle: it reports done at once and
 * returns whatever object was handed to AddSimulatedObject, cast to the requested type.
 */
using UnityEngine;
using ObriTro;

namespace ObriTro {
public static class AssetBundleConstants {
	public static readonly string CHARACTER_PREFABS = "characterprefab";

	public static readonly string BG_CG_SHARED 		= "bgcgshared";

	public static readonly string CG_CHAPTER1 		= "cgchapter1";
	public static readonly string CG_CHAPTER2 		= "cgchapter2";
	public static readonly string CG_CHAPTER3 		= "cgchapter3";
	public static readonly string CG_CHAPTER4 		= "cgchapter4";
	public static readonly string CG_CHAPTER5 		= "cgchapter5";
	
	public static readonly string BG_CHAPTER1 		= "bgchapter1";
	public static readonly string BG_CHAPTER2 		= "bgchapter2";
	public static readonly string BG_CHAPTER3 		= "bgchapter3";
	public static readonly string BG_CHAPTER4 		= "bgchapter4";
	public static readonly string BG_CHAPTER5 		= "bgchapter5";

	public static readonly string CG_EPILOGUE		= "cgepilogue";
		
	public static readonly string SOUNDS 			= "sounds";
	public static readonly string XML_FILES 		= "xmlfiles";
	public static readonly string SHARED_ASSETS 	= "sharedassets";
    public static readonly string DEMO_ASSETS       = "demoresources";

    public static readonly string ITEM_SPRITES      = "itemsprites";
	public static readonly string ENDINGS      		= "endings";
	
	public static readonly string UI_LAYERS			= "uilayers";
}

public class LoadAssetOperationSimulation : LoadAssetOperationFull
{
    /// <summary>
    /// Set only through AddSimulatedObject, so it stays null until then and GetAsset returns null.
    /// </summary>
    Object m_SimulatedObject;

    public LoadAssetOperationSimulation()
        :base()
    {
    }

    public void AddSimulatedObject(Object simulatedObject)
    {
        m_SimulatedObject = simulatedObject;
    }

    public override T GetAsset<T>()
    {
        // The as cast yields null when the stored object is not of type T, rather than throwing.
        return m_SimulatedObject as T;
    }

    public override bool IsDone()
    {
        return true;
    }
}

public class LoadAssetOperationFull
{
    protected AssetBundle m_bundle;
    protected string m_AssetName;
    protected AssetBundleRequest m_bundleRequest;

    public LoadAssetOperationFull()
    {
    }

    /// <summary>
    /// LoadAssetAsync starts here, so the load is already running when the object is returned; a
    /// null bundle throws a NullReferenceException at this point.
    /// </summary>
    public LoadAssetOperationFull(AssetBundle bundle, string assetName)
    {
        m_bundle = bundle;
        m_AssetName = assetName;
        m_bundleRequest = m_bundle.LoadAssetAsync(m_AssetName);
    }

    public virtual T GetAsset<T>() where T : UnityEngine.Object
    {
        T returnAsset = null;
        if (m_bundleRequest != null && m_bundleRequest.isDone)
            returnAsset = m_bundleRequest.asset as T;
        return returnAsset;
    }

    /// <summary>
    /// An instance made with the parameterless constructor has no request, so it counts as done
    /// while GetAsset still returns null.
    /// </summary>
    public virtual bool IsDone()
    {
        return m_bundleRequest == null || m_bundleRequest.isDone;
    }
}
}
