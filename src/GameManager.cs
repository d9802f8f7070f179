/*
 * Keeps game progress and character looks for the whole game in one lazily created instance,
 * loaded from PlayerPrefs when Instance is first read. Level, map player and cloth indices are
 * written to PlayerPrefs in each setter. Hair and role values live in dictionaries and are only
 * written by SaveHairData and SaveRoleData. Each hair value packs a length and a color into one
 * integer. Store product ids are picked per platform, and the capture methods flatten a sprite or
 * painter object and its direct children into one PNG under the persistent data path.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class GameManager
{	
#region Variables
	public static bool DebugMute = false;
	public static bool AllLevelPass = false;
	public static bool NoAdsLock = false;

	/// <summary>
	/// Progress is saved under these PlayerPrefs keys, so changing a string orphans any value saved
	/// under the old one.
	/// </summary>
	public const string KEY_UNLOCK_LEVEL_INDEX = "GAME_MAP_LEVEL_UNLOCK_INDEX";
	public const string KEY_CURRENT_LEVEL_INDEX = "GAME_MAP_CURRENT_LEVEL_INDEX";
	public const string KEY_PASS_LEVEL_INDEX = "GAME_MAP_PASS_LEVEL_INDEX";

	public const string KEY_MAP_PLAYER_INDEX = "GAME_MAP_PLAYER_INDEX";
	public const string KEY_CLOTH_INDEX = "GAME_CLOTH_INDEX";

	[Header("iOS iap key")]
	public string KEY_FULL_IOS = "com.example.game.full";
	public string KEY_NOADS_IOS = "com.example.game.noads";
	public string KEY_LEVELS_IOS = "com.example.game.levels";
	public string KEY_CHARACTERS_IOS = string.Empty;
	public string KEY_DECORATIONS_IOS = "com.example.game.decorations";

	[Header("android iap key")]
	public string KEY_FULL_ANDROID = "com.example.android_game.full";
	public string KEY_NOADS_ANDROID = "com.example.android_game.noads";
	public string KEY_LEVELS_ANDROID = "com.example.android_game.levels";
	public string KEY_CHARACTERS_ANDROID = string.Empty;
	public string KEY_DECORATIONS_ANDROID = "com.example.android_game.decorations";

	[Header("facebook url")]
	public string URL_FACEBOOK = "https://www.facebook.com/example-page";
	[Header("privacy policy url")]
	public string URL_PRIVACYPOLICY = "http://www.apps.example/privacy-policy/";

	public enum LEVEL_TYPE
	{
		LEVEL_1 = 0,
		LEVEL_2 = 1,
		LEVEL_3 = 2,
		LEVEL_4 = 3,
		LEVEL_5 = 4,
		LEVEL_6 = 5,
		LEVEL_7 = 6,
		SHOP = 20,//商店
		
		NONE = 100
	}

	public enum HAIR_TYPE
	{
		BACK = 1,
		LEFT = 2,
		RIGHT = 3,
		STYLE = 4,
	}

	public enum HAIR_LENGTH
	{
		LONG = 1,
		MIDDLE = 2,
		SHORT = 3,
	}

	public enum ROLE_DATA
	{
		HAIR_BACK = 0,
		HAIR_LEFT = 1,
		HAIR_RIGHT = 2,
		HAIR_STYLE = 3,
	};

	public bool _showRateUsOnMap = false;
	public bool _firstInMap = true;
	/// <summary>
	/// Role and hair entries are stored under these formats filled with the enum member name, so
	/// ROLE_DATA.HAIR_BACK is kept under KEY_ROLE_DATA_HAIR_BACK. Renaming a member loses its saved
	/// value.
	/// </summary>
	string _prefsRoleDataKeyFormat = @"KEY_ROLE_DATA_{0}";
	string _prefsHairKeyFormat = @"KEY_HAIR_{0}";

	private static GameManager _instance = null;	
	Dictionary<ROLE_DATA, int> _dicRoleData = new Dictionary<ROLE_DATA, int>();
	Dictionary<HAIR_TYPE, int> _dicHair = new Dictionary<HAIR_TYPE, int>();
	
	LockManager.SCENE_TYPE _lastSceneType = LockManager.SCENE_TYPE.NONE;
	/// <summary>
	/// These match Init's PlayerPrefs fallbacks: the current level starts at 1, and the unlock and
	/// pass indices at 0.
	/// </summary>
	private int _currentLevelIndex = 1;
	private int _unlockLevelIndex = 0;
	private int _passLevelIndex = 0;
	private int _mapPlayerIndex = 0;
	private int _clothIndex = 0;
	private Vector2 _fromLevelPos = Vector2.zero;

	/// <summary>
	/// Pool of sidebar clip numbers not yet played in this round, and a call counter that lets only
	/// one call in three play.
	/// </summary>
	List<int> _listSidebarSoundEffect = new List<int>();
	int _playSidebarSoundEffectCount = 0;
#endregion
   
#region Functions
	/// <summary>
	/// Prepends a fixed prefix and an underscore to the given name.
	/// </summary>
	public static string ScreenName(string name)
	{
		return string.Format("tabtale_{0}", name);
	}

	/// <summary>
	/// Only an iOS player build gets the iOS id; every other platform, the editor included, gets
	/// the Android one. The four properties below follow the same rule.
	/// </summary>
	public string KEY_FULL
	{
		get
		{
			return (Application.platform == RuntimePlatform.IPhonePlayer) ? KEY_FULL_IOS : KEY_FULL_ANDROID;
		}
	}

	public string KEY_NOADS
	{
		get
		{
			return (Application.platform == RuntimePlatform.IPhonePlayer) ? KEY_NOADS_IOS : KEY_NOADS_ANDROID;
		}
	}

	public string KEY_LEVELS
	{
		get
		{
			return (Application.platform == RuntimePlatform.IPhonePlayer) ? KEY_LEVELS_IOS : KEY_LEVELS_ANDROID;
		}
	}

	public string KEY_CHARACTERS
	{
		get
		{
			return (Application.platform == RuntimePlatform.IPhonePlayer) ? KEY_CHARACTERS_IOS : KEY_CHARACTERS_ANDROID;
		}
	}

	public string KEY_DECORATIONS
	{
		get
		{
			return (Application.platform == RuntimePlatform.IPhonePlayer) ? KEY_DECORATIONS_IOS : KEY_DECORATIONS_ANDROID;
		}
	}

	/// <summary>
	/// Created on first access, and Init loads saved state before the instance is returned.
	/// </summary>
	public static GameManager Instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = new GameManager();
				_instance.Init();
			}
			
			return _instance;
		}
	}

	public LockManager.SCENE_TYPE LastSceneType
	{
		get
		{
			return _lastSceneType;
		}

		set
		{
			_lastSceneType = value;
		}
	}

	/// <summary>
	/// Reads each saved value with the same defaults that Reset restores, and puts the unsaved
	/// flags and the last scene back to their start state.
	/// </summary>
	void Init()
	{
		_unlockLevelIndex = PlayerPrefs.GetInt(KEY_UNLOCK_LEVEL_INDEX, 0);
		_currentLevelIndex = PlayerPrefs.GetInt (KEY_CURRENT_LEVEL_INDEX, 1);
		_passLevelIndex = PlayerPrefs.GetInt (KEY_PASS_LEVEL_INDEX, 0);
		_mapPlayerIndex = PlayerPrefs.GetInt(KEY_MAP_PLAYER_INDEX, 0);
		InitRoleDicInfo();
		InitHairDicInfo();
		_clothIndex = PlayerPrefs.GetInt(KEY_CLOTH_INDEX, 0);

		_showRateUsOnMap = false;
		_firstInMap = true;

		_lastSceneType = LockManager.SCENE_TYPE.NONE;
	}

	#region Role data
	void InitRoleDicInfo()
	{
		// Cleared first because Add throws on a key already present, which would make a second
		// call fail.
		_dicRoleData.Clear();
		foreach (ROLE_DATA roleData in System.Enum.GetValues(typeof(ROLE_DATA)))
		{
			int value = GetRoleDefaultDataIndex(roleData);
			string key = string.Format(_prefsRoleDataKeyFormat, roleData.ToString());
			// The default is passed as the fallback, so a key never saved yields 100 for the three
			// hair sides and 0 for the style.
			value = PlayerPrefs.GetInt(key, value);
			_dicRoleData.Add(roleData, value);
		}
	}

	public int GetRoleDataValue(ROLE_DATA roleData)
	{
		return _dicRoleData[roleData];
	}

	void SetRoleDataValue(ROLE_DATA roleData, int value)
	{
		_dicRoleData[roleData] = value;
	}

	/// <summary>
	/// Same defaults as GetHairDefaultIndex, so role and hair entries start out equal.
	/// </summary>
	int GetRoleDefaultDataIndex(ROLE_DATA roleData)
	{
		if (roleData == ROLE_DATA.HAIR_BACK)
		{
			return 100;
		}
		else if (roleData == ROLE_DATA.HAIR_LEFT)
		{
			return 100;
		}
		else if (roleData == ROLE_DATA.HAIR_RIGHT)
		{
			return 100;
		}
		else if (roleData == ROLE_DATA.HAIR_STYLE)
		{
			return 0;
		}

		return 0;
	}

	void ResetRoleData()
	{
		// Keys are copied so the dictionary is not written while its key collection is enumerated.
		// Values change only in memory until SaveRoleData runs.
		List<ROLE_DATA> keys = new List<ROLE_DATA>(_dicRoleData.Keys);
		for (int i = 0; i < keys.Count; ++i)
		{
			ROLE_DATA roleData = keys[i];
			int value = GetRoleDefaultDataIndex(roleData);
			_dicRoleData[roleData] = value;
		}
	}

	public void SaveRoleData()
	{
		foreach (ROLE_DATA roleData in _dicRoleData.Keys)
		{
			int value = _dicRoleData[roleData];
			string key = string.Format(_prefsRoleDataKeyFormat, roleData.ToString());
			PlayerPrefs.SetInt(key, value);
		}

		// One Save after all keys are set flushes PlayerPrefs to disk once.
		PlayerPrefs.Save();
	}
	#endregion

	#region Hair
	void InitHairDicInfo()
	{
		_dicHair.Clear();
		foreach (HAIR_TYPE hairType in System.Enum.GetValues(typeof(HAIR_TYPE)))
		{
			int value = GetHairDefaultIndex(hairType);
			string key = string.Format(_prefsHairKeyFormat, hairType.ToString());
			value = PlayerPrefs.GetInt(key, value);
			_dicHair.Add(hairType, value);
		}
	}

	public int GetHairValue(HAIR_TYPE hairType)
	{
		return _dicHair[hairType];
	}

	void SetHairValue(HAIR_TYPE hairType, int value)
	{
		_dicHair[hairType] = value;
	}

	int GetHairDefaultIndex(HAIR_TYPE hairType)
	{
		if (hairType == HAIR_TYPE.BACK)
		{
			return 100;
		}
		else if (hairType == HAIR_TYPE.LEFT)
		{
			return 100;
		}
		else if (hairType == HAIR_TYPE.RIGHT)
		{
			return 100;
		}
		else if (hairType == HAIR_TYPE.STYLE)
		{
			return 0;
		}

		return 0;
	}

	public void ResetHairData()
	{
		// Iterates a copy of the keys for the same reason as ResetRoleData; nothing is saved until
		// SaveHairData.
		foreach (HAIR_TYPE hairType in new List<HAIR_TYPE>(_dicHair.Keys))
		{
			int value = GetHairDefaultIndex(hairType);
			_dicHair[hairType] = value;
		}
	}

	public void SaveHairData()
	{
		foreach (HAIR_TYPE hairType in _dicHair.Keys)
		{
			int value = _dicHair[hairType];
			string key = string.Format(_prefsHairKeyFormat, hairType.ToString());
			PlayerPrefs.SetInt(key, value);
		}

		PlayerPrefs.Save();
	}
	#endregion

	/// <summary>
	/// Level, map player and cloth values are saved at once through their setters or reset helpers,
	/// while role and hair defaults stay in memory until the matching Save method is called.
	/// Current and pass indices need their own reset helpers because their setters refuse to lower
	/// a value.
	/// </summary>
	public void Reset()
	{
		UnlockLevelIndex = 0;
		MapPlayerIndex = 0;
		ResetCurrentIndex();
		ResetPassIndex();
		ResetRoleData();
		ResetHairData();

		ClothIndex = 0;

		_showRateUsOnMap = false;
		_firstInMap = true;
		_lastSceneType = LockManager.SCENE_TYPE.NONE;
	}

	public int UnlockLevelIndex
	{
		get
		{
			return _unlockLevelIndex;
		}

		set
		{
			_unlockLevelIndex = value;
			PlayerPrefs.SetInt (KEY_UNLOCK_LEVEL_INDEX, _unlockLevelIndex);
			PlayerPrefs.Save ();
		}
	}

	public int CurrentLevelIndex
	{
		get
		{
			// While the static AllLevelPass flag is set, reads report 100 whatever is stored.
			if (AllLevelPass)
				return 100;
			return _currentLevelIndex;
		}
		
		set
		{
			// Only raises the index: setting 3 when it holds 5 keeps and re-saves 5.
			// ResetCurrentIndex is the way back down.
			int newValue = value;
			if (newValue <= _currentLevelIndex)
			{
				newValue = _currentLevelIndex;
			}
			
			_currentLevelIndex = newValue;
			PlayerPrefs.SetInt (KEY_CURRENT_LEVEL_INDEX, _currentLevelIndex);
			PlayerPrefs.Save ();
		}
	}
	
	void ResetCurrentIndex()
	{
		_currentLevelIndex = 1;
		PlayerPrefs.SetInt (KEY_CURRENT_LEVEL_INDEX, _currentLevelIndex);
		PlayerPrefs.Save ();
	}

	public int PassLevelIndex
	{
		get
		{
			return _passLevelIndex;
		}

		set
		{
			// Same rule as CurrentLevelIndex: a lower or equal value keeps the stored pass index.
			int newValue = value;
			if (newValue <= _passLevelIndex)
			{
				newValue = _passLevelIndex;
			}

			_passLevelIndex = newValue;
			PlayerPrefs.SetInt (KEY_PASS_LEVEL_INDEX, _passLevelIndex);
			PlayerPrefs.Save ();
		}
	}

	void ResetPassIndex()
	{
		_passLevelIndex = 0;
		PlayerPrefs.SetInt (KEY_PASS_LEVEL_INDEX, _passLevelIndex);
		PlayerPrefs.Save ();
	}

	public int MapPlayerIndex
	{
		get
		{
			return _mapPlayerIndex;
		}

		set
		{
			_mapPlayerIndex = value;
			PlayerPrefs.SetInt(KEY_MAP_PLAYER_INDEX, _mapPlayerIndex);
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// FromLevelPos and LastSceneType are held only in memory and never saved.
	/// </summary>
	public Vector2 FromLevelPos
	{
		get
		{
			return _fromLevelPos;
		}

		set
		{
			_fromLevelPos = value;
		}
	}

	public HAIR_LENGTH GetHairLength(HAIR_TYPE hairType)
	{
		// The stored value is length*100+color, so 207 gives 207/100=2, MIDDLE. Any other
		// quotient, such as 0 for the STYLE default, reads as LONG.
		int index = GetHairValue(hairType);
		index = index / 100;

		if (index == 3)
		{
			return HAIR_LENGTH.SHORT;
		}
		else if (index == 2)
		{
			return HAIR_LENGTH.MIDDLE;
		}
		else
		{
			return HAIR_LENGTH.LONG;
		}
	}

	public int GetHairColor(HAIR_TYPE hairType)
	{
		int index = GetHairValue(hairType);
		// 207 % 100 gives color 7.
		index = index % 100;

		return index;
	}

	public void SetHair(HAIR_TYPE hairType, HAIR_LENGTH hairLength, int color)
	{
		// MIDDLE with color 7 packs to 2*100+7=207. A color of 100 or more would spill into the
		// length part. The change stays in memory until SaveHairData.
		int value = (int)hairLength * 100 + color;
		SetHairValue(hairType, value);
	}

	/// <summary>
	/// The style entry holds a plain index, not a packed length and color.
	/// </summary>
	public int HairStyleIndex
	{
		get
		{
			return GetHairValue(HAIR_TYPE.STYLE);
		}

		set
		{
			SetHairValue(HAIR_TYPE.STYLE, value);
		}
	}

	/// <summary>
	/// Cloth
	/// </summary>
	public int ClothIndex
	{
		get
		{
			return _clothIndex;
		}

		set
		{
			_clothIndex = value;
			PlayerPrefs.SetInt(KEY_CLOTH_INDEX, _clothIndex);
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// A specified index clears the pool and the counter, then plays that entry of the refilled
	/// pool 0 to 5. Otherwise the counter lets the first of every three calls play: count 1 plays,
	/// 2 returns, 3 returns and resets to 0. Each played number leaves the pool, so all six play
	/// once before it refills.
	/// </summary>
	public void PlayRandomSidebarSoundEffect(int specifiedIndex = -1)
	{
		if (specifiedIndex != -1)
		{
			_listSidebarSoundEffect.Clear();
			_playSidebarSoundEffectCount = 0;
		}

		_playSidebarSoundEffectCount += 1;
		if (_playSidebarSoundEffectCount > 1)
		{
			int countMax = 2;
			if (_playSidebarSoundEffectCount > countMax)
			{
				_playSidebarSoundEffectCount = 0;
			}

			return;
		}

		if (_listSidebarSoundEffect.Count == 0)
		{
			int audioCount = 6;
			for (int i = 0; i < audioCount; ++i)
			{
				_listSidebarSoundEffect.Add(i);
			}
		}

		int index = specifiedIndex != -1 ? specifiedIndex : Random.Range(0, _listSidebarSoundEffect.Count);
		int audioIndex = _listSidebarSoundEffect[index];
		_listSidebarSoundEffect.Remove(audioIndex);

		AudioManager.Instance.PlaySoundEffect(string.Format("SidebarSoundEffect/{0}", audioIndex));
	}

	/// <summary>
	/// Adds one resized copy of a target's image to list. Only an enabled SpriteRenderer or an
	/// initialised RenderTexturePainter contributes; anything else adds nothing.
	/// </summary>
	void AddTargetTextureToList(ref List<Texture2D> list, Transform target, Vector2 saveSize)
	{
		Texture2D texture2d = null;
		if (null != target.GetComponent<SpriteRenderer>())
		{
			if (!target.GetComponent<SpriteRenderer>().enabled)
			{
				return;
			}

			texture2d = target.GetComponent<SpriteRenderer>().sprite.texture;
		}
		else if (null != target.GetComponent<RenderTexturePainter>())
		{
			RenderTexturePainter rTPainter = target.GetComponent<RenderTexturePainter>();
			if (!rTPainter.isInited)
			{
				return;
			}

			RenderTexture rTexture = target.GetComponent<RenderTexturePainter>().renderTexture;
			// The active render texture is saved and restored around ReadPixels, so other
			// rendering keeps its target.
			RenderTexture currentRTexture = RenderTexture.active;
			RenderTexture.active = rTexture;
			texture2d = new Texture2D(target.GetComponent<RenderTexturePainter>().canvasWidth, target.GetComponent<RenderTexturePainter>().canvasHeight);
			texture2d.ReadPixels(new Rect(0, 0, rTexture.width, rTexture.height), 0, 0);
			texture2d.Apply();
			RenderTexture.active = currentRTexture;
		}
		else
		{
			return;
		}

		int width = texture2d.width;
		int height = texture2d.height;

		// A non-positive saveSize keeps the first layer's size, and later layers are resampled to
		// it. Otherwise each layer is resampled to saveSize, so all layers share one size for
		// merging.
		bool valid = (saveSize.x > 0 && saveSize.y > 0);
		if (valid)
		{
			width = (int)saveSize.x;
			height = (int)saveSize.y;
		}
		else if (list.Count > 0)
		{
			width = list[0].width;
			height = list[0].height;
		}

		// Blit scales the source into the temporary texture, which is handed back once read.
		RenderTexture newTRenderTexture = RenderTexture.GetTemporary(width, height, 0 , RenderTextureFormat.Default, RenderTextureReadWrite.Linear); 
		Graphics.Blit(texture2d, newTRenderTexture);  

		RenderTexture previousRTexture = RenderTexture.active;
		RenderTexture.active = newTRenderTexture;  
		Texture2D newTexture2d = new Texture2D(width, height);  
		newTexture2d.ReadPixels(new Rect(0, 0, newTRenderTexture.width, newTRenderTexture.height), 0, 0);  
		newTexture2d.Apply();  
		RenderTexture.active = previousRTexture;
		RenderTexture.ReleaseTemporary(newTRenderTexture);
		// A painter's read-back texture was made here, so it is destroyed; a sprite's texture is not.
		if (null == target.GetComponent<SpriteRenderer>())
		{
			Object.Destroy(texture2d);
		}
		list.Add(newTexture2d);
	}

	/// <summary>
	/// Layers are the target and then its direct children in child order; deeper descendants are
	/// not read. If none yields a texture, nothing is written.
	/// </summary>
	public void SaveTargetAsPNG(Transform target, string saveName, Vector2 saveSize)
	{
		List<Texture2D> textureList = new List<Texture2D>();
		AddTargetTextureToList(ref textureList, target, saveSize);
		for (int childIndex = 0; childIndex < target.childCount; ++childIndex)
		{
			AddTargetTextureToList(ref textureList, target.GetChild(childIndex), saveSize);
		}

		if (textureList.Count == 0)
		{
			return;
		}

		Texture2D finalTexture = textureList[0];
		if (textureList.Count > 1)
		{
			Texture2D firstTexture = textureList[0];
			Color[] firstColor = firstTexture.GetPixels();
			// The merge starts from the first layer, and each layer is blended over it by its own
			// alpha. Pixel arrays are indexed in step, so every layer must share the first layer's
			// size.
			Color[] finalColor = firstColor;

			for (int texIndex = 0; texIndex < textureList.Count; ++texIndex)
			{
				Texture2D texture2d = textureList[texIndex];
				Color[] texColor = texture2d.GetPixels();
				for (int i = 0; i < finalColor.Length; ++i)
				{
					// Lerp blends every channel by the layer's alpha: opaque red under a
					// half-alpha blue gives (0.5, 0, 0.5, 0.75).
					finalColor[i] = Color.Lerp(finalColor[i], texColor[i], texColor[i].a);
				}
			}

			finalTexture = new Texture2D(firstTexture.width, firstTexture.height);
			finalTexture.SetPixels(finalColor);
			finalTexture.Apply();
		}

		SaveTextureToLocal(finalTexture, saveName);
		// A single layer is saved as it is, and goes with the layers below.
		if (textureList.Count > 1)
		{
			Object.Destroy(finalTexture);
		}
		foreach (Texture2D texture in textureList)
		{
			Object.Destroy(texture);
		}
	}

	public void SaveTextureToLocal(Texture2D texture, string fileName)
	{
		// Nothing is written if encoding gives no bytes. A name of "card" writes tmp_card.png in
		// persistentDataPath, replacing any file of that name.
		byte[] bytes = texture.EncodeToPNG();
		if (null == bytes || bytes.Length == 0)
		{
			return;
		}

		string name = string.Format(@"tmp_{0}" + ".png", fileName);
		string path = Application.persistentDataPath + @"/" + name;
		Debug.Log("path:" + path);
		System.IO.File.WriteAllBytes(path, bytes);
	}
#endregion
}
