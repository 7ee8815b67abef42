using UnityEngine;
using System.Collections.Generic;

// One entry of the more-games panel: shows its product's banner image (downloaded to the cache and
// loaded like the config) and, when pressed, asks the panel to launch the product.
public class GameItemScript : MonoBehaviour
{
	public UI2DSprite banner;

	private Dictionary<string, object> product;

	public void Setup(Dictionary<string, object> product)
	{
		this.product = product;
		DownloadManagerScript.instance.Download(System.Convert.ToString(product["bannerimage"]), OnBannerDownloaded, false, 30.0f);
	}

	void OnBannerDownloaded(string file, bool success)
	{
		// A failed download still shows a copy cached earlier, if there is one. A destroyed item
		// (the panel repopulated) does nothing.
		if (this && (success || banner.sprite2D == null))
		{
			BackgroundLoadManagerScript.instance.LoadFile(file, OnBannerLoaded);
		}
	}

	void OnBannerLoaded(string file, bool success)
	{
		System.DateTime lastModified;
		WWW www = BackgroundLoadManagerScript.instance.GetFileData(file, out lastModified);
		if (this && www != null)
		{
			Texture2D texture = www.texture;
			banner.sprite2D = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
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
