/*
 * Shows other games from a product dictionary as a vertical list of items inside a scroll view,
 * and keeps a single panel instance. Awake fills the list from the config controller's products
 * when they exist. Open calls the social controller's OpenDramemexGames if the list is still
 * empty, then resets the scroll view and asks the config controller to check installs. Each button
 * handler does nothing unless the panel state is Open. Start registers both bars with the base
 * class's lists before base.Start runs.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

// PanelScript derived class to display Dramemex's other games.
public class DramemexGamesPanelScript : PanelScript
{
#region EXPOSED VARS

	public UIBarSliderScript mainBar;
	public UIBarSliderScript optionsBar;

	public GameItemScript gameItemPrefab;
	public UIScrollView scrollView;
	public float itemOffsetY = 247.0f;

#endregion // EXPOSED VARS

	private List<GameItemScript> items = new List<GameItemScript>();

	private const string bannerImageKey = "bannerimage";

#region SINGLETON ACCESS

	public static DramemexGamesPanelScript instance { get; private set; }

	void Awake()
	{
		// A second copy destroys itself and returns before populating, so only the first instance
		// builds items.
		if( instance != null )
		{
			Destroy( gameObject );
			return;
		}
		instance = this;

		Dictionary<string, object> products = DramemexConfigControllerScript.instance.GetAllProducts();
		if( products != null )
		{
			PopulateGames( products );
		}
	}

    public override void Start()
    {
        // Both lists are filled before base.Start() so that it runs with both bars registered, in
        // the order mainBar then optionsBar.
        this.allBars.Add(mainBar);
        this.allBars.Add(optionsBar);

        this.openOrder.Add(mainBar);
        this.openOrder.Add(optionsBar);

        base.Start();
    }

#endregion

	public override void Open()
	{
		// IsReady reads the same count, so the panel counts as not ready until at least one item
		// has been placed.
		if( items.Count <= 0 )
		{
			// no games were populated yet, request the data again
			SocialControllerScript.instance.OpenDramemexGames();
		}
			
		base.Open();

		FlurryControllerScript.instance.LogEvent( "ClickedDramemexBadge" );

		// reset the scroll position
		scrollView.ResetPosition();

		// check if any games are installed
		DramemexConfigControllerScript.instance.CheckForInstalled();
	}

	public void PopulateGames( Dictionary<string, object> products )
	{
		// PopulateGames may be called more than once, so old items are destroyed and the list is
		// cleared before the new set is built.
		foreach( GameItemScript item in items )
		{
			Destroy( item.gameObject );
		}
		items.Clear();

		// Without a ConfigCommonScript the method returns here and leaves the list empty.
		if( ConfigCommonScript.instance == null )
		{
			return;
		}

		// Only placed items advance the index, so skipped entries leave no gap. With the default
		// offset of 247, the third placed item sits at local y = 247 * 2 = 494.
		int itemIndex = 0;
		foreach( object key in products.Keys )
		{
			string keyStr = Convert.ToString( key );

			// The entry whose key equals this app's ID is skipped.
			if( keyStr.CompareTo( DramemexConfigControllerScript.instance.appID ) == 0 )
			{
				// dont populate the game itself
				continue;
			}

			object productObj;
			if( products.TryGetValue( keyStr, out productObj ) == true )
			{
				Dictionary<string, object> product = productObj as Dictionary<string, object>;

				object imgUrl;
				// Entries with no banner image key get no item.
				if( product.TryGetValue( bannerImageKey, out imgUrl ) == true )
				{
					GameItemScript itemScript = Instantiate( gameItemPrefab );
					itemScript.transform.SetParent( scrollView.transform );
					itemScript.transform.localScale = Vector3.one;
					itemScript.transform.localPosition = new Vector3( 0, itemOffsetY * itemIndex, 0.0f );

					// The item receives the whole product dictionary; SelectItem later passes a
					// product dictionary on to LaunchProduct.
					itemScript.Setup( product );

					items.Add ( itemScript );

					itemIndex++;
				}
			}
		}
	}

	public void OnRestoreIAPPress()
	{
		if( GetPanelState() != EState.Open )
		{
			return;
		}
		SFXControllerScript.instance.PlaySound( ESound.Click );
		IAPControllerScript.instance.RestorePurchases();
	}

	public void OnExitShopPress()
	{
		if( GetPanelState() != EState.Open )
		{
			return;
		}
		SFXControllerScript.instance.PlaySound( ESound.Click );
		GameControllerScript.instance.PopState();
	}
		
	public void OnFacebookPress()
	{
		if( GetPanelState() != EState.Open )
		{
			return;
		}
		SFXControllerScript.instance.PlaySound( ESound.Click );
		SocialControllerScript.instance.OpenFacebook();
	}

	public void OnTwitterPress()
	{
		if( GetPanelState() != EState.Open )
		{
			return;
		}
		SFXControllerScript.instance.PlaySound( ESound.Click );
		SocialControllerScript.instance.OpenTwitter();
	}

	public void SelectItem( Dictionary<string, object> product )
	{
		DramemexConfigControllerScript.instance.LaunchProduct( product );
	}

	public bool IsReady()
	{
		return items.Count > 0;
	}

}
