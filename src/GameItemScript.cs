using UnityEngine;
using System.Collections.Generic;

// One entry of the more-games panel: shows its product's banner image (downloaded to the cache and
// loaded like the config) and, when pressed, asks the panel to launch the product.
public class GameItemScript : MonoBehaviour
{
	public UI2DSprite banner;
	// Optional: shown when CheckForInstalled found the product on the device.
	public GameObject installedMarker;
	public float retryTime = 30.0f;

	public Dictionary<string, object> product { get; private set; }

	private string bannerFile;

	public void Setup(Dictionary<string, object> product)
	{
		this.product = product;
		bannerFile = System.Convert.ToString(product["bannerimage"]);
		DownloadManagerScript.instance.Download(bannerFile, OnBannerDownloaded, false, retryTime);
	}

	void Update()
	{
		if (installedMarker != null && product != null)
		{
			object installed;
			installedMarker.SetActive(product.TryGetValue("installed", out installed) && installed is bool && (bool)installed);
		}
	}

	void OnBannerDownloaded(string file, bool success)
	{
		// A failed download still shows a copy cached earlier, if there is one.
		if (this && file == bannerFile && (success || banner.sprite2D == null))
		{
			BackgroundLoadManagerScript.instance.LoadFile(file, OnBannerLoaded);
		}
	}

	void OnBannerLoaded(string file, bool success)
	{
		System.DateTime lastModified;
		WWW www = BackgroundLoadManagerScript.instance.GetFileData(file, out lastModified);
		if (this && success && www != null)
		{
			Texture2D texture = www.texture;
			texture.name = file;
			banner.sprite2D = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
			banner.sprite2D.name = file;
			// Unloaded once shown, so a later download is loaded afresh.
			BackgroundLoadManagerScript.instance.UnloadFile(file);
		}
	}

	// NGUI sends OnClick when the item is pressed and released.
	void OnClick()
	{
		DramemexGamesPanelScript.instance.SelectItem(product);
	}
}
