/*
 * Shows a news panel that, on Awake, starts downloading a JSON news feed chosen by the platform
 * market. While the menu is open, each Tick checks whether the download has finished; once it has,
 * the code builds a news entry for each valid item under a scrollable grid. The flag
 * mNewsUIUpdated limits this to one build per load, and LoadWebNews resets it and destroys any old
 * entries. Opening and closing use the same animations and button colouring as the games panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NMenuInfoNews : NMenu
{	
	public UISprite mMenuButtonBG;

	private WWW mNewsWWW = null;	
		
	public UILabel 				mMessage;	
	public UIDraggablePanel		mDragPanel;
	public UIGrid				mGrid;
	
	List<NMenuNewsEntry> mNewsEntries	= new List<NMenuNewsEntry>();

	/// <summary>
	/// Set after a successful build so that later ticks skip the parse.
	/// </summary>
	private bool mNewsUIUpdated = false;

    private void Awake()
    {
		LoadWebNews();		
	}
	
	private void OnDestroy()
    {
	}

    public override void NOpen()
    {
        base.NOpen();
	
		PlayAnimation("NMenuRecordPanelIn");
		
		mMenuButtonBG.color = Color.yellow;
	}	

    protected override bool IsReadyToFinishOpening()
    {
        if (!base.IsReadyToFinishOpening()) return false;
        if(null != animation && animation.isPlaying) return false;
        return true;
    }

    protected override bool IsReadyToFinishClosing()
    {
        if(!base.IsReadyToFinishClosing()) return false;       
        if(null != animation && animation.isPlaying) return false;
        return true;
    }

    protected override void InternalStartClosing()
    {        
		PlayAnimation("NMenuRecordPanelOut");
		
		mMenuButtonBG.color = new Color32(141, 165, 255, 245);

        base.InternalStartClosing();
    }

    public override void Tick()
    {
        base.Tick();

        // base.Tick may have just closed this menu.
        if (IsMenuClosed)
        {
            return;
        }

        UpdateNewsUI();		
    }

    void UpdateNewsUI()
    {
        if(mNewsUIUpdated)
        {
            return;
        }

        if (null == mNewsWWW || false == mNewsWWW.isDone)
        {
            return;
        }

        string data = mNewsWWW.text;

        // A failed parse returns without setting the flag, so the parse is retried on every tick
        // while the menu is open.
        Hashtable table = MiniJSON.jsonDecode(data) as Hashtable;

        if (null == table)
        {
            Debug.LogWarning("Unable to parse Json");
            return;
        }        

        ArrayList arrayList = table["news"] as ArrayList;
        
        for (int i = 0, count = arrayList.Count; i < count; i++ )
        {
            Hashtable t = arrayList[i] as Hashtable;

            // Items missing either key are skipped, but the index still goes into the name, so
            // valid items 0 and 2 give names ending in 0 and 2.
            if (true == t.ContainsKey("date") && true == t.ContainsKey("msg"))
            {
                GameObject prefab = Resources.Load("Prefab/NMenu/Info/PFNewsEntry") as GameObject;
                GameObject obj = GameObject.Instantiate(prefab) as GameObject;
                NMenuNewsEntry entry = obj.GetComponent<NMenuNewsEntry>();

                mNewsEntries.Add(entry);

                obj.name = obj.name + i.ToString();

                entry.mTitleLabel.text = t["date"] as string;
                entry.mMessageLabel.text = t["msg"] as string;

                Transform tn = entry.transform;
                // Parented to the grid and linked to the draggable panel so the entry scrolls; the
                // local transform is reset and pushed to z = -2.
                tn.parent = mGrid.transform;
                tn.GetComponent<UIDragPanelContents>().draggablePanel = mDragPanel;                
                tn.localPosition = new Vector3(0.0f, 0.0f, -1.0f * 2);
                tn.localRotation = Quaternion.identity;
                tn.localScale = Vector3.one;
            }
        }

        // Lays out all new entries in one pass once they are added.
        mGrid.Reposition();

        mNewsUIUpdated = true;
    }

    void LoadWebNews()
    {
        mNewsUIUpdated = false;
        
        // Detaches and destroys entries from an earlier load before a new download.
        for (int i = 0, count = mNewsEntries.Count; i < count; i++)
        {
            mNewsEntries[i].transform.parent = null;
            Destroy(mNewsEntries[i].gameObject);
            mNewsEntries[i] = null;
        }

        mNewsEntries.Clear();

        mGrid.Reposition();

        // The Android feed is the default; only the App Store market switches to the iOS feed.
        string newsURL = "http://www.game-news.example/jam/game/news/jamnews_android.json";

        if (NPlatform.GetInstance().Market == NPlatform.NMARKET.NPLATFORM_APPSTORE)
        {
            newsURL = "http://www.game-news.example/jam/game/news/jamnews_ios.json";
        }
        else if (NPlatform.GetInstance().Market == NPlatform.NMARKET.NPLATFORM_GOOGLEPLAY)
        {
            newsURL = "http://www.game-news.example/jam/game/news/jamnews_android.json";
        }

        mNewsWWW = new WWW(newsURL);

        StartCoroutine(WaitForWeb(mNewsWWW));
    }

    /// <summary>
    /// Only logs the result; UpdateNewsUI checks isDone on its own.
    /// </summary>
    IEnumerator WaitForWeb(WWW www)
    {
        yield return www;

        if (www.error != null)
        {
            Debug.LogError("Error from web: " + www.error);
        }
        else
        {
            Debug.Log("Returned : " + www.text);
        }
    }	
}

/// <summary>
/// Component on the news entry prefab: the title label gets the item's date and the message label
/// gets its text.
/// </summary>
public class NMenuNewsEntry : MonoBehaviour
{
	public UILabel mTitleLabel;
	public UILabel mMessageLabel;
}
