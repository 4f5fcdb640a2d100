/*
 * Shows one collection's photo on a quad, can play a completion reward that counts coins up along
 * a curve to the coin display, and saves the photo to the device gallery once Android storage
 * permissions are held. SetCollection must run before saving or closing, because it sets the
 * material and renderer those paths use. While the frame exists it is registered as a store
 * blocker and sale hider, and OnDestroy removes both. Closing hides the frame at once, destroys
 * the quad, waits a frame, then unloads the loaded material and texture before destroying the
 * object.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class PhotoFrame : MonoBehaviour
{

	public GameObject quad;
	public GameObject completedSetRewardMessage;
	public GameObject closeButton;
	public GameObject saveButton;
	public GameObject reward;
	public tk2dSpriteAnimator spinningCoin;
	public tk2dSpriteAnimator spinningCoinOutline;
	public CoinCountUp coinCountUp;
	public BezierCurve landscapeCurve;
	public BezierCurve portraitCurve;
	public GameObject unableToSavePopup;
	public GameObject savingOverlay;


	private MeshRenderer quadRenderer;
	private Material material;
	private CoinDisplay coinDisplay;
	private Collection _collection;
	private float awakeTime;
	private bool isTakingPhoto = false;

	/// <summary>
	/// Both curves run from the spinning coin to the coin display's coin location; a CoinDisplay
	/// must exist in the scene, or reading coinLocation throws.
	/// </summary>
	void Awake ()
	{
		coinDisplay = (CoinDisplay)GameObject.FindObjectOfType(typeof(CoinDisplay));

		landscapeCurve.point0 = spinningCoin.gameObject.transform;
		landscapeCurve.point3 = coinDisplay.coinLocation;

		portraitCurve.point0 = spinningCoin.gameObject.transform;
		portraitCurve.point3 = coinDisplay.coinLocation;

		// This instance is the registration key, and OnDestroy removes the same key.
		CoinDisplay.AddStoreBlocker(this);
		SaleTimerDisplay.AddSaleHider(this);

		awakeTime = Time.realtimeSinceStartup;
	}

	void OnDestroy()
	{
		CoinDisplay.RemoveStoreBlocker(this);
		SaleTimerDisplay.RemoveSaleHider(this);
	}

	void OnEnable ()
	{
	}

	void OnDisable ()
	{
	}

	/// <summary>
	/// The material is loaded from Resources by the collection's photo path and kept in a field, so
	/// the save path can read its texture and Close can unload it.
	/// </summary>
	public void SetCollection (Collection collection)
	{
		_collection = collection;
		string photo = collection.photo;
		material = (Material)Resources.Load(photo, typeof(Material));
		quadRenderer = quad.GetComponent<MeshRenderer>();
		quadRenderer.material = material;

	}

	/// <summary>
	/// The reward is marked collected and the coins are added as promised before the count-up
	/// coroutine starts; save and close stay hidden while the reward shows.
	/// </summary>
	public void ShowCompletedSetRewardMessage(Collection collection)
	{
		completedSetRewardMessage.SetActive(true);
		reward.SetActive(true);
		saveButton.SetActive(false);
		closeButton.SetActive(false);
		spinningCoin.Play();
		spinningCoinOutline.Play();
		CollectionManager.CompletionRewardCollected(collection);
		CoinManager.AddPromised(collection.completionReward);
		StartCoroutine(coinCountUp.CountUp(collection.completionReward, coinDisplay, landscapeCurve, portraitCurve));

		AudioClip audioClip = (AudioClip)Resources.Load("Sounds/Effects/UI/SFX_10ofOneAnimal");
		NGUITools.PlaySound(audioClip);

	}

	/// <summary>
	/// The save starts only when both read and write storage permissions are held; otherwise a
	/// request is made and HandlePermissionRequest picks up the result.
	/// </summary>
	public void SaveToCameraRoll ()
	{
		if (AndroidPermissionsWrapper.Instance.CheckSelfPermission("android.permission.READ_EXTERNAL_STORAGE")
			&& AndroidPermissionsWrapper.Instance.CheckSelfPermission("android.permission.WRITE_EXTERNAL_STORAGE"))
		{
			StartCoroutine(_SaveToCameraRoll());
		}
		else
		{
			RequestStoragePermissions();
		}
	}

	private void RequestStoragePermissions()
	{
		// Subscribing before the request means the result is not missed; the handler unsubscribes
		// itself, so each request is handled once.
		AndroidPermissionsWrapper.Instance.OnRequestPermissionsResultEvent += HandlePermissionRequest;
		AndroidPermissionsWrapper.Instance.RequestPermissions(new string[] { "android.permission.READ_EXTERNAL_STORAGE", "android.permission.WRITE_EXTERNAL_STORAGE" });
	}

	void HandlePermissionRequest(string[] permissions, bool[] isGranted)
	{
		AndroidPermissionsWrapper.Instance.OnRequestPermissionsResultEvent -= HandlePermissionRequest;

		// Both permissions must come back granted; if either is refused or absent, the
		// unable-to-save popup is shown.
		if (WasPermissionGranted("android.permission.READ_EXTERNAL_STORAGE", permissions, isGranted)
			&& WasPermissionGranted("android.permission.WRITE_EXTERNAL_STORAGE", permissions, isGranted))
		{
			StartCoroutine(_SaveToCameraRoll());
		}
		else
		{
			ShowUnableToSavePopup();
		}
	}

	/// <summary>
	/// Linear search that returns the grant flag of the first entry matching the permission; a
	/// permission missing from the result counts as denied.
	/// </summary>
	private bool WasPermissionGranted(string permission, string[] permissions, bool[] isGranted)
	{
		for (int i = 0; i < permissions.Length; i++)
		{
			if (permissions[i] == permission)
			{
				return isGranted[i];
			}
		}

		return false;
	}

	private IEnumerator _SaveToCameraRoll ()
	{
		// The overlay is shown, then one frame is yielded so it can draw before the PNG encode and
		// file writes block.
		ShowSavingOverlay();

		yield return null;

		string file = "Photo.png";
		// The file is named after the collection, so a collection named Birds is written to
		// persistentDataPath/Birds.png, replacing any earlier copy.
		file = _collection.name + ".png";
		string path = Application.persistentDataPath+"/"+file;
		Texture2D texture = (Texture2D)material.mainTexture;
		byte[] bytes = texture.EncodeToPNG();

		if(File.Exists(path))
		{
			File.Delete(path);
		}

		File.WriteAllBytes(path, bytes);
		// The references are dropped and a collection is forced so the PNG byte buffer can be
		// freed before the gallery copy.
		bytes = null;
		texture = null;
		System.GC.Collect();

		// The success path copies the file into the gallery and closes the frame; if the file is
		// missing, the failure handler keeps the frame open with a popup.
		if(File.Exists(path))
		{
			AndroidPhotoSave.SaveToPhotos(path, _collection.name, _collection.name, _collection.name);
			saveImageToPhotoAlbumSucceededEvent();
		}
		else
		{
			saveImageToPhotoAlbumFailedEvent("Invalid File Created");
		}
	}

	public void ShowSavingOverlay()
	{
		savingOverlay.SetActive(true);
	}

	public void HideSavingOverlay()
	{
		savingOverlay.SetActive(false);
	}

	public void ShowUnableToSavePopup()
	{
		unableToSavePopup.SetActive(true);
	}

	public void HideUnableToSavePopup()
	{
		unableToSavePopup.SetActive(false);
	}

	public void Close ()
	{
		// Scaling to zero hides the frame right away, while teardown continues over the next
		// frame.
		gameObject.transform.localScale = Vector3.zero;
		StartCoroutine(_Close());
	}

	/// <summary>
	/// The renderer and quad are destroyed and one frame is yielded before the material and its
	/// texture are unloaded; destroying the object afterwards triggers OnDestroy, which unregisters
	/// the blockers.
	/// </summary>
	private IEnumerator _Close ()
	{
		quadRenderer.material = null;
		Destroy(quadRenderer);
		Destroy(quad);
		quad = null;
		quadRenderer = null;

		yield return null;

		Texture texture = material.mainTexture;
		Resources.UnloadAsset(material);
		material = null;
		Resources.UnloadAsset(texture);
		texture = null;

		Destroy(gameObject);

	}

	void saveImageToPhotoAlbumSucceededEvent(){
		Debug.Log("saveImageToPhotoAlbumSucceededEvent");
		Close();
	}
	
	void saveImageToPhotoAlbumFailedEvent(string error){
		Debug.Log("saveImageToPhotoAlbumFailedEvent: " + error);
		// The overlay is hidden so the popup is visible, and the frame stays open for another try.
		HideSavingOverlay();
		ShowUnableToSavePopup();
	}

}
