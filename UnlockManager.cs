/*
 * Runs the ship-unlock shop: a points balance, which of items 0 to 7 are unlocked, and which one
 * is selected. That state is kept in the ES2 store under currentCoins, Item1 to Item7 and
 * currentlySelectedIndex. Start restores it into the ItemUnlock components and labels, then
 * selects the stored item. The Select0 to Select7 handlers set currentlySelectedIndex before
 * calling SelectItem, and UnlockItem spends points on whatever index was last set there.
 * SetGameOverPoints, AddMorePoints and UnlockItem save the balance as soon as they change it.
 */
using UnityEngine;

public class UnlockManager : MonoBehaviour {

    public int currentCoins = 0;

    /// <summary>
    /// Start reads indices 0 to 7 directly, so this needs at least eight entries; index 0 is
    /// treated as always unlocked.
    /// </summary>
    public GameObject[] ItemsToUnlock;//inspector set these in the correct order of the gui elements that represent them
    public GameObject currentnameText;
    public GameObject currentCostText;
    public GameObject currentlySelectedItemFrame;
    /// <summary>
    /// The index UnlockItem acts on. Start and the SelectN handlers change it; SelectItem does not.
    /// </summary>
    public int currentlySelectedIndex = 0;
    public GameObject totalPointsTextUnlockMenu;
    public GameObject totalPointsTextGameOverMenu;
    public GameObject currentPointsGameOverMenu;
    public GameObject latestUnlockTickObject;
    public int latestUnlockedModel = 0;
    public GameObject unlockButton;//shown when locked, hidden when unlocked

    void Start() 
	{
        //load the coins variable
        if (ES2.Exists("currentCoins") == true)
        {
            
            currentCoins = ES2.Load<int>("currentCoins");
        }
        else
        {
            currentCoins = 0;
        }

        totalPointsTextUnlockMenu.GetComponent<SpriteText>().Text = "My Points: " + currentCoins.ToString();

        
        if (ES2.Exists("currentlySelectedIndex") == true)
        {
            
            // SelectItem and UnlockItem write this key only for an unlocked item, so the restored
            // index points at an unlocked entry.
            currentlySelectedIndex = ES2.Load<int>("currentlySelectedIndex");

            latestUnlockTickObject.transform.position = ItemsToUnlock[currentlySelectedIndex].transform.position;
            // Offsets the tick by (15, 15, -15) in its own local space from the item's position.
            latestUnlockTickObject.transform.Translate(15, 15, -15);
        }
        else
        {
            // The tick is placed without the offset here. The SelectItem call at the end of Start
            // moves it again with the offset, because item 0 is marked unlocked below.
            latestUnlockTickObject.transform.position = ItemsToUnlock[0].transform.position;
            currentlySelectedIndex = 0;
        }
        
        latestUnlockedModel = currentlySelectedIndex;




        //item 1
        ItemsToUnlock[0].GetComponent<ItemUnlock>().HideLock();
        // Item 0 has no stored key and is unlocked on every start.
        ItemsToUnlock[0].GetComponent<ItemUnlock>().statusUnlocked = true;

        //HideLock
        if (ES2.Exists("Item1") == true)
        {
            // Array index n is stored under "Item" + n, which matches what UnlockItem writes.
            // UnlockItem only ever stores true, so a present key unlocks the item and hides its
            // lock.
            ItemsToUnlock[1].GetComponent<ItemUnlock>().statusUnlocked = ES2.Load<bool>("Item1");
            ItemsToUnlock[1].GetComponent<ItemUnlock>().HideLock();
        }
        else
        {
            // No key yet: the item stays locked and HideLock is not called.
            ItemsToUnlock[1].GetComponent<ItemUnlock>().statusUnlocked = false;
        }

        //HideLock
        if (ES2.Exists("Item2") == true)
        {
            ItemsToUnlock[2].GetComponent<ItemUnlock>().statusUnlocked = ES2.Load<bool>("Item2");
            ItemsToUnlock[2].GetComponent<ItemUnlock>().HideLock();
        }
        else
        {
            ItemsToUnlock[2].GetComponent<ItemUnlock>().statusUnlocked = false;
        }

        //HideLock
        if (ES2.Exists("Item3") == true)
        {
            ItemsToUnlock[3].GetComponent<ItemUnlock>().statusUnlocked = ES2.Load<bool>("Item3");
            ItemsToUnlock[3].GetComponent<ItemUnlock>().HideLock();
        }
        else
        {
            ItemsToUnlock[3].GetComponent<ItemUnlock>().statusUnlocked = false;
        }

        //HideLock
        if (ES2.Exists("Item4") == true)
        {
            ItemsToUnlock[4].GetComponent<ItemUnlock>().statusUnlocked = ES2.Load<bool>("Item4");
            ItemsToUnlock[4].GetComponent<ItemUnlock>().HideLock();
        }
        else
        {
            ItemsToUnlock[4].GetComponent<ItemUnlock>().statusUnlocked = false;
        }

        //HideLock
        if (ES2.Exists("Item5") == true)
        {
            ItemsToUnlock[5].GetComponent<ItemUnlock>().statusUnlocked = ES2.Load<bool>("Item5");
            ItemsToUnlock[5].GetComponent<ItemUnlock>().HideLock();
        }
        else
        {
            ItemsToUnlock[5].GetComponent<ItemUnlock>().statusUnlocked = false;
        }

        //HideLock
        if (ES2.Exists("Item6") == true)
        {
            ItemsToUnlock[6].GetComponent<ItemUnlock>().statusUnlocked = ES2.Load<bool>("Item6");
            ItemsToUnlock[6].GetComponent<ItemUnlock>().HideLock();
        }
        else
        {
            ItemsToUnlock[6].GetComponent<ItemUnlock>().statusUnlocked = false;
        }

        //HideLock
        if (ES2.Exists("Item7") == true)
        {
            ItemsToUnlock[7].GetComponent<ItemUnlock>().statusUnlocked = ES2.Load<bool>("Item7");
            ItemsToUnlock[7].GetComponent<ItemUnlock>().HideLock();
        }
        else
        {
            ItemsToUnlock[7].GetComponent<ItemUnlock>().statusUnlocked = false;
        }

        

        // Must run after every statusUnlocked above is restored, because SelectItem reads it to
        // choose between showing the unlock button and re-saving the selection.
        SelectItem(currentlySelectedIndex);

    }

    void Enter()//called when you enter from the game over screen
    {
        SelectItem(currentlySelectedIndex);

        // GameObject.Find returns null when no active object has this name, and SendMessage then
        // throws.
        GameObject.Find("AddsManger").SendMessage("EnteringBuyShips");

    }

    void Update()
    {

    }

    /// <summary>
    /// Adds one run's points to the balance. For example, 3000 stored plus 250 earned shows Points:
    /// 250 and Total: 3250, then saves 3250.
    /// </summary>
    void SetGameOverPoints(int totalCoins)
    {
        currentCoins += totalCoins;

        totalPointsTextUnlockMenu.GetComponent<SpriteText>().Text = "My Points: " + currentCoins.ToString();

        currentPointsGameOverMenu.GetComponent<SpriteText>().Text = "Points: " + totalCoins.ToString();
        totalPointsTextGameOverMenu.GetComponent<SpriteText>().Text = "Total: " + currentCoins.ToString();

        ES2.Save(currentCoins, "currentCoins");
    }

    public void AddMorePoints()
    {
        currentCoins += 5000;

        totalPointsTextUnlockMenu.GetComponent<SpriteText>().Text = "My Points: " + currentCoins.ToString();

        ES2.Save(currentCoins, "currentCoins");
    }

    /// <summary>
    /// Marks only the item at id as selected and shows its name, cost and frame. For an unlocked
    /// item it hides the unlock button, moves the tick and saves id as the stored selection; for a
    /// locked item it shows the button. Callers set currentlySelectedIndex first.
    /// </summary>
    public void SelectItem(int id) //0 to 7
    {
        for (int i = 0; i < ItemsToUnlock.Length; i++)//for all items to unlock
        {
            ItemsToUnlock[i].GetComponent<ItemUnlock>().statusSelected = false;//unselect all bools        
        }
        ItemsToUnlock[id].GetComponent<ItemUnlock>().statusSelected = true;//set only the one item selected

        //name
        currentnameText.GetComponent<SpriteText>().Text = ItemsToUnlock[id].name;
        //cost
        currentCostText.GetComponent<SpriteText>().Text = "Cost: " + ItemsToUnlock[id].GetComponent<ItemUnlock>().costCoins;
        //position frame of selected item
        currentlySelectedItemFrame.transform.position = ItemsToUnlock[id].transform.position;

        if (ItemsToUnlock[id].GetComponent<ItemUnlock>().statusUnlocked == true)
        {
            unlockButton.SetActive(false);
            latestUnlockTickObject.transform.position = ItemsToUnlock[id].transform.position;
            latestUnlockTickObject.transform.Translate(15, 15, -15);
            latestUnlockedModel = id; 
            //save current spacecraft
            ES2.Save(id, "currentlySelectedIndex");
        }
        else
        {
            unlockButton.SetActive(true);
        }

    }


    void UnlockItem() //called with buttons, affects the selected item
    {
        // For example, 1200 points against a cost of 1000 leaves 200. That balance is saved, along
        // with the unlock and the new selection.
        if (currentCoins >= ItemsToUnlock[currentlySelectedIndex].GetComponent<ItemUnlock>().costCoins)
        {
            ItemsToUnlock[currentlySelectedIndex].GetComponent<ItemUnlock>().statusUnlocked = true;
            ItemsToUnlock[currentlySelectedIndex].GetComponent<ItemUnlock>().statusSelected = true;

            //remove spend coins
            currentCoins -= ItemsToUnlock[currentlySelectedIndex].GetComponent<ItemUnlock>().costCoins;

            //save the coins
            ES2.Save(currentCoins, "currentCoins");
            //save that this item is unlocked
            ES2.Save(true, "Item" + currentlySelectedIndex.ToString());

            //update gui coins
            totalPointsTextUnlockMenu.GetComponent<SpriteText>().Text = "My Points: " + currentCoins.ToString();

            Debug.Log("selected item ");
            Debug.Log(currentlySelectedIndex);

            ItemsToUnlock[currentlySelectedIndex].GetComponent<ItemUnlock>().HideLock();

            latestUnlockTickObject.transform.position = ItemsToUnlock[currentlySelectedIndex].transform.position;
            latestUnlockTickObject.transform.Translate(15, 15, -15);
            latestUnlockedModel = currentlySelectedIndex; 
            //save current spacecraft
            ES2.Save(currentlySelectedIndex, "currentlySelectedIndex");

            unlockButton.SetActive(false);
        }
        else
        {
            

            Debug.Log("notenoughpoints");
            
            // Not enough points: nothing is changed or saved, and the dialog shows the current
            // balance.
            AndroidMessage.Create("Need More Points!","You only have " + currentCoins);

        }
    }

   /// <summary>
   /// Each handler stores its fixed index first, which lets UnlockItem later act on the item the
   /// player last picked.
   /// </summary>
   public void Select0() //buttons that set which index is selected when clicked
    {
        currentlySelectedIndex = 0;
        SelectItem(currentlySelectedIndex);
    }

    public void Select1()
    {
        currentlySelectedIndex = 1;
        SelectItem(currentlySelectedIndex); 
    }
   
   public void Select2()
   {
       currentlySelectedIndex = 2;
       SelectItem(currentlySelectedIndex);
   }
    public void Select3()
    {
        currentlySelectedIndex = 3;
        SelectItem(currentlySelectedIndex);
    }

    public void Select4()
    {
        currentlySelectedIndex = 4;
        SelectItem(currentlySelectedIndex);
    }

    public void Select5()
    {
        currentlySelectedIndex = 5;
        SelectItem(currentlySelectedIndex);
    }

    public void Select6()
    {
        currentlySelectedIndex = 6;
        SelectItem(currentlySelectedIndex);
    }

    public void Select7()
    {
        currentlySelectedIndex = 7;
        SelectItem(currentlySelectedIndex); 
    }
}
