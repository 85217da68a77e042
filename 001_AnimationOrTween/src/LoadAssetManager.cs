/*
 * Loads prefabs and data assets from asset bundles described by a metadata database. Start
 * downloads that database, indexes its entries by asset name, loads every database object, then
 * marks the manager initialised and raises OnLoadLoadMetaDatabaseComplete. LoadAssetAync(name)
 * loads a prefab's dependency bundles recursively before its own bundle and caches the prefab;
 * GetGameObj hands out counted instances and ReleaseGameObj drops them. Bundles are shared through
 * m_BundleMetaDic with reference counts, and a placeholder entry is added before each download so
 * a second request for the same bundle waits instead of downloading again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoadAssetManager : MonoBehaviour {
	
	public event LoadMetaDatabaseCompleteEvent OnLoadLoadMetaDatabaseComplete;
	public event LoadMetaDatabaseCompleteEvent OnLoadDBComplete;
	
	private static LoadAssetManager s_Instance;
	/// <summary>
	/// Created on first call through KernelManager and cached in s_Instance afterwards.
	/// </summary>
	public static LoadAssetManager Instance(){
		if (s_Instance == null) {
			s_Instance = KernelManager.Instance().AddKernel<LoadAssetManager>();
		}
		return s_Instance;
	}
	
	/// <summary>
	/// Start runs as a coroutine, so loading spans several frames; callers should check
	/// IsInitialized or subscribe to the completion event.
	/// </summary>
	IEnumerator Start(){
		yield return StartCoroutine(this.LoadMetaDatabase(1));

	}
	
	public BundleMetaDatabase m_DB; //Test For Inspecter
	
	bool m_bIsInitialized = false;
	public bool IsInitialized() { return  m_bIsInitialized;}

	//key:BundleMetaData.m_AssetName	value:BundleMetaData
	Dictionary<string,SingleBundleMetaData> m_SingleMetaDic = new Dictionary<string, SingleBundleMetaData>();
	Dictionary<string,DBMetaData> m_DBMetaDic = new Dictionary<string, DBMetaData>();
	Dictionary<DBMetaData,Object> m_DBObjectDic = new Dictionary<DBMetaData, Object>();
	
	IEnumerator LoadMetaDatabase(int version)
	{		
		string dbpath = PathUtility.GetDBBundleUrl();		
		Debug.Log("<color=\"green\">DB path " + dbpath + "</color>");
		using(WWW www = new WWW(dbpath)){
		yield return www;
		// A failed download throws inside the coroutine, which stops it, so m_bIsInitialized stays
		// false and the completion event never fires.
		if (www.error != null) {
			throw new System.Exception ("WWW download:" + www.error);
		}
		AssetBundle bundle = www.assetBundle; 
		AssetBundleRequest request = bundle.LoadAsync(PathUtility.m_DBName, typeof(BundleMetaDatabase));
		yield return request;
		
		
		
		m_DB = request.asset as BundleMetaDatabase;
		
		// An entry goes to each map whose type it matches; a later entry with the same asset name
		// replaces the earlier one.
		foreach(BundleMetaData data in m_DB.m_BundleList)
		{
			if(data is SingleBundleMetaData){
				m_SingleMetaDic[data.m_AssetName] = data as SingleBundleMetaData;
			}
			if(data is DBMetaData){
				m_DBMetaDic[data.m_AssetName] = data as DBMetaData;
			}
		}
		// Database objects load one after another; each LoadDataBase run raises OnLoadDBComplete
		// when its object loads.
		foreach(DBMetaData dbData in m_DBMetaDic.Values)
		{
			yield return StartCoroutine(LoadDataBase(dbData));
		}
		Debug.Log("m_DB count " + m_DB.m_BundleList.Count);
		Debug.Log("m_DBMetas count " + m_DBMetaDic.Count);
		
		// Unload(false) releases the metadata bundle but keeps m_DB and the other loaded objects
		// usable.
		bundle.Unload(false);
		}
		m_bIsInitialized = true;
		if(OnLoadLoadMetaDatabaseComplete != null){
			OnLoadLoadMetaDatabaseComplete();
		}
	}
	
	
	private SingleBundleMetaData GetSingleMeta(string name){
		SingleBundleMetaData meta = null;
		if(!m_SingleMetaDic.TryGetValue(name, out meta))
		{
			Debug.LogError("can't find Meta " + name);
		}
		return meta;
	}
	
	//BundleMetaDatabase.Find etc.... can't work on Iphone,so just search by ourself!
	private T FindMetaFromDataBase<T>(string name) where T : BundleMetaData
	{
		// Linear scan: the first entry of type T whose name matches exactly is returned; with no
		// match it warns and returns null.
		T metaData = null;
		
		if(m_DB == null){			
			Debug.LogError("BundleMetaDatabase not initialized");
		}
		foreach(BundleMetaData data in m_DB.m_BundleList)
		{
			if((data is T) && data.m_AssetName.Equals(name)){
				metaData = data as T;
				return metaData;
			}
		}
		
		if(metaData == null){
			Debug.LogWarning(name + " has not make bundle if this is not the firstTime Build is an Error!");
		}
		return null;
	}
	
	private class AssetBundleRef{
		public  int      refNum;				//while unload = 0,then can delete        
		public  AssetBundle assetBundle;		//the resources
		public  bool     isDownloadOver=false;	//if isDownloadOver == false then wait for it loaded
		public AssetBundleRef(int num){				
			refNum = num;
			isDownloadOver = false;
		}
	}
	//AssetBundleCache //bundleName,BundleMetaData
	Dictionary<BundleMetaData,AssetBundleRef> m_BundleMetaDic = new Dictionary<BundleMetaData, AssetBundleRef>();
	
	/// <summary>
	/// Returns a bundle only once its download has finished and counts one reference per successful
	/// call; null means absent or still downloading. Example: a first load downloads with refNum 0,
	/// the following call makes it 1, and a second asset sharing the bundle makes it 2.
	/// </summary>
	AssetBundle getAssetBundle(BundleMetaData data)
	{
		AssetBundleRef bundleRef = null;
		if(m_BundleMetaDic.TryGetValue(data, out bundleRef) && bundleRef.isDownloadOver) {			
			bundleRef.refNum ++;
			return bundleRef.assetBundle;
		}
		return null;
	}
	
	//IF bundle not cache it
	IEnumerator downloadAssetBundleUseCache(BundleMetaData key)
	{
		if(m_BundleMetaDic.ContainsKey(key)){
			while(!m_BundleMetaDic[key].isDownloadOver){
				yield return null;
			}
		    yield break;
		}
		// The placeholder starts at refNum 0; references are only added later by getAssetBundle.
		AssetBundleRef bundleRef = new AssetBundleRef(0);
		m_BundleMetaDic.Add(key,bundleRef);
		
		string url = PathUtility.GetBundleURL(key);
		
		int version = 1;
		uint crc = 0;
		// Version and CRC come from the entry for the running platform; other platforms use
		// version 1 and CRC 0.
		if(Application.platform == RuntimePlatform.WindowsEditor){
			version = key.m_Version_win64;  
		    crc = (uint)key.m_Crc_win64;
		}
		else if(Application.platform == RuntimePlatform.Android){
			version = key.m_Version_android;  
		   	crc = (uint)key.m_Crc_android;
		}
		else if(Application.platform == RuntimePlatform.IPhonePlayer){
			version = key.m_Version_ios;  
		    crc = (uint)key.m_Crc_ios;
		}
		
		using(WWW www = WWW.LoadFromCacheOrDownload(url,version,crc)){
		yield return www;
		if (www.error != null) {
			throw new System.Exception ("WWW download:" + www.error);
		}
		bundleRef.assetBundle = www.assetBundle;		
		bundleRef.isDownloadOver = true;
		}
	  }
	
	
	//Test iOS can't compate in WWW.LoadFromCacheOrDownload(...)
	IEnumerator downloadAssetBundle(BundleMetaData key)
	{
		// An in-progress key is awaited frame by frame; the loop also ends if a failed download
		// removes the key, so the caller then finds no bundle.
		if(m_BundleMetaDic.ContainsKey(key)){
			while(m_BundleMetaDic.ContainsKey(key) && !m_BundleMetaDic[key].isDownloadOver){
				yield return null;
			}
		    yield break;
		}
		AssetBundleRef bundleRef = new AssetBundleRef(0);
		m_BundleMetaDic.Add(key,bundleRef);
		
		string url = PathUtility.GetBundleURL(key);
		
		using(WWW www = new WWW(url)){
		yield return www;
		if (www.error != null) {
			// Removing the placeholder lets later requests retry the download instead of waiting
			// on it.
			m_BundleMetaDic.Remove(key);
			throw new System.Exception ("WWW download:" + www.error);
		}
		bundleRef.assetBundle = www.assetBundle;		
		bundleRef.isDownloadOver = true;
		}
	}
	
	/// <summary>
	/// Drops one reference; at zero the bundle is unloaded, with allObjects also destroying objects
	/// loaded from it, and the entry is removed so a later load downloads again. Unknown keys are
	/// ignored.
	/// </summary>
	void Unload(BundleMetaData key,bool allObjects)
	{
		AssetBundleRef bundleRef = null;
		if(m_BundleMetaDic.TryGetValue(key, out bundleRef))
		{
			if(bundleRef.refNum <= 0){
				Debug.LogError("Unload Bundle " + key.m_BundleName +" error, ref num <=0 and still in dic");
			}
			bundleRef.refNum --;
			if(bundleRef.refNum == 0){
				bundleRef.assetBundle.Unload(allObjects);
				bundleRef.assetBundle = null;
				m_BundleMetaDic.Remove(key);
			}		
		}
	}
	
	IEnumerator LoadAssetAync(BundleMetaData data){
		
		// Shared pattern: reuse a finished bundle, otherwise download and fetch it again so the
		// reference is counted.
		AssetBundle bundle = getAssetBundle(data);
		if(bundle == null)
		{
			yield return StartCoroutine(this.downloadAssetBundle(data));
			bundle = getAssetBundle(data);
		}
			
		if(bundle == null){
			Debug.LogError(" LoadShaderAsset LoadAssetAync bundle null");
			yield break;
		}
			
	}
	
	IEnumerator LoadAssetAync(ShaderMetaData data)
	{
		// Shader, font and audio overloads only ensure the bundle is present; they skip
		// getAssetBundle, so they add no reference.
		if(m_BundleMetaDic.ContainsKey(data)) yield break;//shader should warmup
		
		yield return StartCoroutine(this.downloadAssetBundle(data));
	}
	IEnumerator LoadAssetAync(FontMetaData data)
	{
		if(m_BundleMetaDic.ContainsKey(data)) yield break;
		yield return StartCoroutine(this.downloadAssetBundle(data));
	}
	IEnumerator LoadAssetAync(AudioClipMetaData data)
	{
		if(m_BundleMetaDic.ContainsKey(data)) yield break;
		yield return StartCoroutine(this.downloadAssetBundle(data));
	}
	
	//Gen Only one asset need 
	//LoadAssetyy need depenshader and Texture
	IEnumerator LoadAssetAync(MaterialBundleMetaData matdata)
	{
		// Shader and textures load before the material's own bundle.
		yield return StartCoroutine(LoadAssetAync(matdata.m_DependShader));
		List<TextureMetaData> dependTexs = matdata.m_DependTexturelList;
		foreach(TextureMetaData tex in dependTexs)
		{
			yield return StartCoroutine(LoadAssetAync(tex));
		}
		
		AssetBundle bundle = getAssetBundle(matdata);
		if(bundle == null)
		{
			yield return StartCoroutine(this.downloadAssetBundle(matdata));
			bundle = getAssetBundle(matdata);
		}
			
		if(bundle == null){
			Debug.LogError("LoadMaterialAsset LoadAssetAync bundle null");
			yield break;
		}
	}
	
	/// <summary>
	/// Releases the material and its textures; the shader bundle is left loaded.
	/// </summary>
	void UnloadAsset(MaterialBundleMetaData matdata,bool allObjects){
		Unload(matdata,allObjects);
		foreach(TextureMetaData texdata in matdata.m_DependTexturelList)
		{
			Unload(texdata,allObjects);
		}
	}
	
	//!!!!!!!!!!! Mesh 中的材质不需要Shader 中可以独立加载  
	public IEnumerator LoadAssetAync(MeshFBXMetaData fbxData)
	{
		List<MaterialBundleMetaData> dependMats = fbxData.m_DependMaterialList;
		foreach(MaterialBundleMetaData mat in dependMats)
		{
			yield return StartCoroutine(LoadAssetAync(mat));
		}
		
		AssetBundle bundle = getAssetBundle(fbxData);
		if(bundle == null)
		{
			yield return StartCoroutine(this.downloadAssetBundle(fbxData));
			bundle = getAssetBundle(fbxData);
		}
			
		if(bundle == null){
			Debug.LogError("Load FBX Asset LoadAssetAync bundle null");
			yield break;
		}
	}
	
	void UnloadAsset(MeshFBXMetaData fbxdata,bool allObjects){
		Unload(fbxdata,allObjects);
		// Dependent materials are only released when allObjects is true.
		if(allObjects)
		foreach(MaterialBundleMetaData matdata in fbxdata.m_DependMaterialList)
		{
			UnloadAsset(matdata,allObjects);
		}
	}
	
	/// <summary>
	/// Clips load before the animator's own bundle, the same dependencies-first order as the mesh
	/// overload.
	/// </summary>
	public IEnumerator LoadAssetAync(AnimatorMetaData animatorData){
		List<AnimationClipMetaData> dependClips = animatorData.m_DependClipList;
		foreach(AnimationClipMetaData clipdata in dependClips)
		{
			yield return StartCoroutine(LoadAssetAync(clipdata));
		}
		
		AssetBundle bundle = getAssetBundle(animatorData);
		if(bundle == null)
		{
			yield return StartCoroutine(this.downloadAssetBundle(animatorData));
			bundle = getAssetBundle(animatorData);
		}
			
		if(bundle == null){
			Debug.LogError("Load Animator Asset LoadAssetAync bundle null");
			yield break;
		}
	}
	
	
	void UnloadAsset(AnimatorMetaData animatorData,bool allObjects){
		Unload(animatorData,allObjects);
		// Clip bundles are released only with allObjects; the false path frees just the animator
		// bundle.
		if(allObjects)
		foreach(AnimationClipMetaData clipdata in animatorData.m_DependClipList)
		{
			Unload(clipdata,allObjects);
		}
	}
	
	private class GameObjectRef{
		
		public  int      refNum;				//while unload = 0,then can delete
		public  GameObject   gameObject;
		public  bool     isDownloadOver=false;	//if isDownloadOver == false then wait for it loaded
		/// <summary>
		/// Set by GetGameObj and cleared when a new load request arrives, so after such a request
		/// ReleaseGameObj keeps the cached prefab until GetGameObj runs again.
		/// </summary>
		public  bool     isOkDelete;	//if isoDelete = true can delete
		public GameObjectRef(int num){				
			refNum = num;
			isDownloadOver = false;
			isOkDelete = false;
		}
	};
	/// <summary>
	/// Prefab cache keyed by asset name; an entry is added before its bundles finish loading.
	/// </summary>
	Dictionary<string,GameObjectRef> m_GameObjectDic = new Dictionary<string, GameObjectRef>();
	
	public IEnumerator LoadAssetAync(SingleBundleMetaData singleData){					
 		// A repeat request waits until the first load sets isDownloadOver, which happens only when
 		// the prefab is found in its bundle.
 		if(m_GameObjectDic.ContainsKey(singleData.m_AssetName)){
			m_GameObjectDic[singleData.m_AssetName].isOkDelete = false;
 	   		while(!m_GameObjectDic[singleData.m_AssetName].isDownloadOver){
				yield return null;
			}
		    yield break;
		}
		
		GameObjectRef gameObjRef = new GameObjectRef(0);
		// Registered before any yield so concurrent requests for the same name take the waiting
		// path above.
		m_GameObjectDic.Add(singleData.m_AssetName,gameObjRef);
		
		// Dependencies load in a fixed order: font, audio clips, materials, meshes, UI atlases,
		// animators, then the prefab's own bundle.
		FontMetaData dependFont = singleData.m_DependFont;
		if(dependFont != null)
			yield return StartCoroutine(LoadAssetAync(dependFont));
		
		List<AudioClipMetaData> dependAudios = singleData.m_DependAudioClipList;
		foreach(AudioClipMetaData audio in dependAudios){
			yield return StartCoroutine(LoadAssetAync(audio));	
		}
		
		List<MaterialBundleMetaData> dependMats = singleData.m_DependMaterialList;
		foreach(MaterialBundleMetaData mat in dependMats){
			yield return StartCoroutine(LoadAssetAync(mat));	
		}
		
		List<MeshFBXMetaData> dependMeshs = singleData.m_DependMeshList;
		foreach(MeshFBXMetaData mesh in dependMeshs){
			yield return StartCoroutine(LoadAssetAync(mesh));
		}
		
		List<UIAtlasMetaData> dependAtlasList = singleData.m_DependUIAtlasList;
		foreach(UIAtlasMetaData atlas in dependAtlasList){
			yield return StartCoroutine(LoadAssetAync(atlas));
		}		
		
		List<AnimatorMetaData> dependAnimators = singleData.m_DependAnimatorList;
		foreach(AnimatorMetaData anim in dependAnimators){
			yield return StartCoroutine(LoadAssetAync(anim));
		}
		
		AssetBundle bundle = getAssetBundle(singleData);
		if(bundle == null){			
			yield return StartCoroutine(this.downloadAssetBundle(singleData));
			
			bundle = getAssetBundle(singleData);
		}
		
		if(bundle == null){
			Debug.LogError(" LoadSingleAsset LoadAssetAync bundle null");
			yield break;
		}

		// The asset is looked up by its own name as a GameObject; afterwards UnloadAsset(name,
		// false) releases the animator, mesh and own bundles with Unload(false), keeping the
		// loaded prefab usable.
		AssetBundleRequest assetRequest = bundle.LoadAsync(singleData.m_AssetName,typeof(GameObject));
		yield return assetRequest;
		GameObject gameObj = assetRequest.asset as GameObject;				
		if(gameObj != null){			
			gameObjRef.gameObject = gameObj;
			gameObjRef.isDownloadOver = true;	
			//创建一次后打包以后的就不会再使用从AB加载而是直接加标准资源，除非要更新SingleData
			UnloadAsset(singleData.m_AssetName,false);
		}
		else{
			Debug.LogError("LoadSingleAsset gameObj Instaniate null " + singleData.m_AssetName);
		}
	}
	
	
	public IEnumerator LoadAssetAync(string name){
		// Unknown names log an error in GetSingleMeta and the coroutine ends without loading.
		SingleBundleMetaData meta = GetSingleMeta(name);
		if(meta != null){
			yield return StartCoroutine(LoadAssetAync(meta));
		}
	}
	
	//Load the Resource one Load one use!
	public GameObject GetGameObj(string name){
		GameObjectRef gameObjRef = null;
		if(m_GameObjectDic.TryGetValue(name,out gameObjRef)){
			// Each instance counts one reference; e.g. two GetGameObj calls give refNum 2 and need
			// two ReleaseGameObj calls before the prefab can be dropped.
			gameObjRef.refNum++;
			gameObjRef.isOkDelete = true;
			GameObject res = Instantiate(gameObjRef.gameObject) as GameObject;
			
			if (res==null) {
				Debug.LogError("LoadSingleAsset GetGameObj null " + name);
				return null;
			}
			
			res.name = name;
			AssetDestroy destroy = res.AddComponent<AssetDestroy>();
			destroy.m_name = name;
			return res;
		}else{
			Debug.LogError("LoadSingleAsset GetGameObj null " + name);
			return null;
		}
	}
	
	public void ReleaseGameObj(string name){
		GameObjectRef gameObjRef = null;
		if(m_GameObjectDic.TryGetValue(name, out gameObjRef)){
			if(gameObjRef.refNum <= 0){
				Debug.LogError("LoadSingleAsset DestoryGameObj " + name + " error, ref num <=0 and still in dic");
			}
			gameObjRef.refNum --;
			// At zero, with no load request since the last GetGameObj, the cached prefab is
			// forgotten and the remaining dependency bundles are released.
			if(gameObjRef.refNum == 0 && gameObjRef.isOkDelete){
				gameObjRef.gameObject = null;
				m_GameObjectDic.Remove(name);
				UnloadAsset(name,true);
			}		
		}else{
			Debug.LogError("LoadSingleAsset DestoryGameObj null " + name);
		}
	}
	
	
	/// <summary>
	/// Releases are split across two calls: false runs after a prefab loads and frees the animator,
	/// mesh and prefab's own bundles; true runs on final release and frees clips, mesh materials
	/// with textures, atlases and direct materials. Together each of those dependencies is released
	/// once.
	/// </summary>
	private void UnloadAsset(string name,bool allObjects){
		SingleBundleMetaData meta = GetSingleMeta(name);
		if(meta == null) return;
		
		if(allObjects){
			foreach(AnimatorMetaData animatorData in meta.m_DependAnimatorList)
			{
				foreach(AnimationClipMetaData clipdata in animatorData.m_DependClipList)
				{
					Unload(clipdata,true);
				}
			}

			foreach(MeshFBXMetaData fbxData in meta.m_DependMeshList)
			{
				foreach(MaterialBundleMetaData matdata in fbxData.m_DependMaterialList)
				{
					UnloadAsset(matdata,true);
				}
			}

			foreach(UIAtlasMetaData atlasData in meta.m_DependUIAtlasList)
			{
				Unload(atlasData,true);
			}

			foreach(MaterialBundleMetaData matdata in meta.m_DependMaterialList)
			{
				UnloadAsset(matdata,true);
			}
		}else{
			foreach(AnimatorMetaData animatorData in meta.m_DependAnimatorList)
			{
				UnloadAsset(animatorData,false);
			}
			
			foreach(MeshFBXMetaData fbxData in meta.m_DependMeshList)
			{
				UnloadAsset(fbxData,false);
			}
			
			
			Unload(meta,false);
		}
	}

	
	
	public IEnumerator LoadDataBase(DBMetaData data)
	{		
		// Counts one reference on the database bundle, which ReleaseDBObj later drops.
		AssetBundle bundle = getAssetBundle(data);
		if(bundle == null)
		{
			yield return StartCoroutine(this.downloadAssetBundle(data));
			bundle = getAssetBundle(data);
		}
		if(bundle == null){
			Debug.LogError(" Load " + data.m_AssetName + " bundle null");
			yield break;
		}
		
		AssetBundleRequest request = bundle.LoadAsync(data.m_AssetName,typeof(ScriptableObject));
		yield return request;
		
		Object dbObject = request.asset;
		if(dbObject != null){
			m_DBObjectDic[data] = dbObject;
			if(OnLoadDBComplete !=null){
				OnLoadDBComplete(	);
			}
		}else{
			Debug.LogError("LoadDataBase " + data.m_AssetName + " null");
		}
	}
	
	public Object GetDataBaseObj(string name){
		
		if(m_DBMetaDic.ContainsKey(name)){
			return GetDataBaseObj(m_DBMetaDic[name]);
		}else{
			Debug.LogError("not found " + name);
			return null;
		}
	}
	/// <summary>
	/// Returns null with an error log when the object was never loaded or has been released.
	/// </summary>
	public Object GetDataBaseObj(DBMetaData data){
		
		Object dbObject = null;
		if(m_DBObjectDic.ContainsKey(data)){
			dbObject = m_DBObjectDic[data];
		}
		if(dbObject == null){
			Debug.LogError("GetDataBase " + data.m_AssetName + " null");
		}
		return dbObject;
	}
	
	public void ReleaseDBObj(string name){

		if(m_DBMetaDic.ContainsKey(name)){
			ReleaseDBObj(m_DBMetaDic[name]);
		}
	}
	/// <summary>
	/// Removes the cached object and drops the bundle reference; when that reaches zero the unload
	/// also destroys objects loaded from it, including ones GetDataBaseObj returned.
	/// </summary>
	public void ReleaseDBObj(DBMetaData data){

		if(m_DBObjectDic.ContainsKey(data)){
			m_DBObjectDic.Remove(data);
			Unload(data,true);
		}
	}
}
