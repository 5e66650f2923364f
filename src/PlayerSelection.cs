/*
 * Runs the vehicle garage screen. It makes one display copy of each vehicle prefab under a shared
 * anchor, lets the player cycle through them, buy locked vehicles and spend coins on attribute
 * upgrades. curSelect is the shared index into the display copies and into VehicleInfo's
 * per-vehicle arrays. Every handler that changes it or spends coins ends by calling ShowInfo or
 * SetUpdateButtonState to redraw panels, buttons and bars. Coins are read from and deducted in
 * PlayerPrefs under "Coin", while iTween animates the on-screen coin counter and upgrade bars
 * through the callbacks. LoadModels must run before OnClickNext or OnClickPrev, since both index
 * vehicleModels.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PlayerSelection : MonoBehaviour
{
    //목록에 표시될 위치
    public Transform showPlace;

    /// <summary>
    /// Parallel arrays indexed by attribute id (VehicleInfo.eAttrId cast to int).
    /// SetUpdateButtonState walks attrUpdateButton and indexes costText and levelText with the same
    /// i, so those must be at least as long. ShowInfo always fills six slots of attrRate and
    /// attrLevelRate.
    /// </summary>
    public Button[] attrUpdateButton;
    public Image[] attrRate;
    public Image[] attrLevelRate;
    public Text[] levelText;
    public Text[] costText;

    //객체들
    GameObject[] vehicleModels;

    //텍스트 뷰
    public Text vehicleNameText;
    
    //차량 구매에 대한 부분
    public GameObject lockPanel;
    public GameObject playPanel;
    public Text unlockBuyCostText;
    public Text unlockAchieveText;
    public Text SkillText;

    public Color buttonMaxLevelColor;
    public Color buttonDisableColor;
    public Color buttonNormalColor;
    public Button buyButton;

    /// <summary>
    /// Index of the vehicle on display, shared by the display copies and VehicleInfo's per-vehicle
    /// arrays; LoadModels seeds it from the saved selection.
    /// </summary>
    int curSelect;

    //ESC 키 확인.
    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
            OnClickMenu();
    }

    /// <summary>
    /// Swaps back to the main menu by showing it and hiding this screen. The camera move runs only
    /// when the main camera carries a MenuCamera.
    /// </summary>
    public void OnClickMenu()
    {
        SoundController.instance.PlayButtonClick();

        MainMenuUI.instance.mainMenu.SetActive(true);

        gameObject.SetActive(false);

        if (Camera.main.GetComponent<MenuCamera>())
            Camera.main.GetComponent<MenuCamera>().MoveUp();
    }

    public void OnClickNext()
    {
        SoundController.instance.PlayButtonClick();

        // Wraps past the last vehicle back to the first; with 4 vehicles the index goes 3 to 4,
        // which resets to 0.
        curSelect++;
        if (curSelect > vehicleModels.Length - 1)
            curSelect = 0;

        //Disable Past
        for (int i = 0; i <= vehicleModels.Length - 1; i++)
            vehicleModels[i].SetActive(false);

        //Activate Current
        vehicleModels[curSelect].SetActive(true);

        // Redraws panels, buttons and bars for the newly shown vehicle.
        ShowInfo();
    }

    public void OnClickPrev()
    {
        SoundController.instance.PlayButtonClick();

        curSelect--;
        // Wraps below zero to the last vehicle; with 4 vehicles, 0 goes to -1, which becomes 3.
        if (curSelect < 0)
            curSelect = vehicleModels.Length - 1;

        //Disable Past
        for (int i = 0; i <= vehicleModels.Length - 1; i++)
            vehicleModels[i].SetActive(false);

        //Activate Current
        vehicleModels[curSelect].SetActive(true);

        ShowInfo();
    }

    public void OnClickStart()
    {
        // The selection is stored and saved before LoadScene, because loading the scene replaces
        // this screen.
        VehicleInfo.instance.data.curSelection = curSelect;
        VehicleInfo.instance.Save();

        SoundController.instance.PlayButtonClick();

        SceneManager.LoadScene("GamePlay");
    }

    public void OnClickSpeedUpdate()
    {
        SoundController.instance.PlayButtonClick();
        // The attribute handlers differ only in the eAttrId they pass to AttrUpgrade.
        AttrUpgrade((int)VehicleInfo.eAttrId.speed);
    }

    public void OnClickAceelUpdate()
    {
        SoundController.instance.PlayButtonClick();
        AttrUpgrade((int)VehicleInfo.eAttrId.accel);
    }

    public void OnClickTurningUpdate()
    {
        SoundController.instance.PlayButtonClick();
        AttrUpgrade((int)VehicleInfo.eAttrId.turning);
    }

    public void OnClickBrakeUpdate()
    {
        SoundController.instance.PlayButtonClick();
        AttrUpgrade((int)VehicleInfo.eAttrId.brake);
    }


    public void OnClickGasolineUpdate()
    {
        SoundController.instance.PlayButtonClick();
        AttrUpgrade((int)VehicleInfo.eAttrId.gasoline);
    }

    public void OnClickSkillUpdate()
    {
        SoundController.instance.PlayButtonClick();
        AttrUpgrade((int)VehicleInfo.eAttrId.skill);
    }


    public void OnClickBuy()
    {
        // Buying applies only to locked vehicles; an unlocked one makes this a no-op. A balance
        // below unlockCost also returns without any change.
        if (VehicleInfo.instance.IsUnlocked(curSelect) == false)
        {
            int cost = VehicleInfo.instance.unlockCost[curSelect];
            int currency = PlayerPrefs.GetInt("Coin", 0);

            if (cost > currency)
                return;
            else
            {
                VehicleInfo.instance.data.curSelection = curSelect;

                // Deducts, unlocks, then writes the coins and saves VehicleInfo. The later
                // ShowInfo then sees the vehicle as unlocked and swaps lockPanel for playPanel.
                currency -= cost;
                VehicleInfo.instance.Unlock(curSelect);

                PlayerPrefs.SetInt("Coin", currency);
                VehicleInfo.instance.Save();


                // cost + currency recovers the balance before the purchase, so the counter tweens
                // down over 0.5 s. For example, a cost of 300 from 1000 leaves 700 and animates
                // 1000 to 700 through CallbackCoinChange.
                iTween.ValueTo(this.gameObject, iTween.Hash(
                    "from", (float)(cost + currency), "to", (float)currency,
                    "time", 0.5f,
                    "onupdate", "CallbackCoinChange")
                    );

                ShowInfo();

                SoundController.instance.PlayCarBuy();
            }
        }
    }

    /// <summary>
    /// Builds one inactive display copy for each VehicleInfo prefab under showPlace, then activates
    /// the saved selection and adopts it as curSelect. The saved index must fall inside the prefab
    /// array.
    /// </summary>
    public void LoadModels()
    {
        vehicleModels = new GameObject[VehicleInfo.instance.vehicleModels.Length];

        for(int i=0; i<VehicleInfo.instance.vehicleModels.Length; i++)
        {
            GameObject obj = GameObject.Instantiate(VehicleInfo.instance.vehicleModels[i]);
            // Parenting first and then zeroing the local position puts every copy exactly on the
            // showPlace anchor.
            obj.transform.SetParent(showPlace);
            obj.transform.localPosition = Vector3.zero;
            obj.SetActive(false);

            vehicleModels[i] = obj;
        }

        vehicleModels[VehicleInfo.instance.data.curSelection].SetActive(true);

        curSelect = VehicleInfo.instance.data.curSelection;
    }

    /// <summary>
    /// Runs each time the screen is shown again, such as after OnClickMenu hid it, so the
    /// coin-dependent button states match the current balance.
    /// </summary>
    void OnEnable()
    {
        ShowInfo();
    }

    /// <summary>
    /// Redraws the upgrade buttons and the cost and level labels for curSelect. With locked true,
    /// every targeted button shows a disabled "LOCKED". Otherwise each attribute shows either MAX
    /// or an upgrade with its cost, enabled only when affordable. k restricts the pass to one
    /// attribute only when it is greater than 0; the default -1 and also 0 redraw every button.
    /// </summary>
    void SetUpdateButtonState(bool locked, int k = -1)
    {
        if (locked)
        {
            for (int i = 0; i < attrUpdateButton.Length; i++)
            {
                if (k > 0 && k != i)
                    continue;

                attrUpdateButton[i].interactable = false;

                // ColorBlock is a struct, so it is copied out, changed and assigned back for the
                // new disabled tint to take effect.
                ColorBlock colorBlock = attrUpdateButton[i].colors;
                colorBlock.disabledColor = buttonDisableColor;
                attrUpdateButton[i].colors = colorBlock;

                // The button's first child must hold its label Text.
                attrUpdateButton[i].transform.GetChild(0).GetComponent<Text>().text = "LOCKED";

                costText[i].text = string.Empty;
                levelText[i].text = string.Empty;
            }
        }
        else
        {
            for (int i = 0; i < attrUpdateButton.Length; i++)
            {
                if (k > 0 && k != i)
                    continue;

                // A stored level of 5 or more is the cap. Below it, the label shows level + 1, so
                // a stored 0 reads "Lv.1" and a stored 4 reads "Lv.5".
                if (VehicleInfo.instance.GetLevel(curSelect, i) >= 5)
                {
                    attrUpdateButton[i].interactable = false;

                    ColorBlock colorBlock = attrUpdateButton[i].colors;
                    colorBlock.disabledColor = buttonMaxLevelColor;
                    attrUpdateButton[i].colors = colorBlock;

                    attrUpdateButton[i].transform.GetChild(0).GetComponent<Text>().text = "MAX";
                    costText[i].text = string.Empty;

                    levelText[i].text = "Lv.<size=55>Max</size>";
                }
                else
                {
                    // Cost grows linearly with the next level: LevelUpCost[i] times (level + 1). A
                    // base of 100 at stored level 2 costs 300. AttrUpgrade charges with the same
                    // formula.
                    int cost = VehicleInfo.LevelUpCost[i] * (VehicleInfo.instance.GetLevel(curSelect, i) + 1);

                    costText[i].text = cost.ToString() + " coins";

                    int currency = PlayerPrefs.GetInt("Coin", 0);                    

                    // Affordable buttons keep their existing colors; the disabled tint is set only
                    // when coins fall short.
                    if (cost <= currency)
                        attrUpdateButton[i].interactable = true;
                    else
                    {
                        attrUpdateButton[i].interactable = false;

                        ColorBlock colorBlock = attrUpdateButton[i].colors;
                        colorBlock.disabledColor = buttonDisableColor;
                        attrUpdateButton[i].colors = colorBlock;
                    }

                    attrUpdateButton[i].transform.GetChild(0).GetComponent<Text>().text = "UPGRADE";
                    
                    levelText[i].text = "Lv." + (VehicleInfo.instance.GetLevel(curSelect, i) + 1).ToString();
                }
            }
        }
    }

    /// <summary>
    /// Redraws the whole panel for curSelect. An unlocked vehicle becomes the saved selection and
    /// gets the upgrade panel. A locked one gets the purchase panel, with the buy button enabled
    /// only if affordable, plus the name of its unlock achievement. Both paths then set the name
    /// and skill text, apply stored levels to the prefab's Vehicle, and fill the base and upgraded
    /// bars.
    /// </summary>
    void ShowInfo()
    {
        if( VehicleInfo.instance.IsUnlocked(curSelect) )
        {
            // Only unlocked vehicles are written into curSelection here, so browsing to a locked
            // vehicle leaves curSelection as it was.
            VehicleInfo.instance.data.curSelection = curSelect;

            lockPanel.SetActive(false);
            playPanel.SetActive(true);

            SetUpdateButtonState(false);
        }
        else
        {
            var currency = PlayerPrefs.GetInt("Coin", 0);

            if (VehicleInfo.instance.unlockCost[curSelect] > currency)
                buyButton.interactable = false;
            else
                buyButton.interactable = true;

            //UI
            lockPanel.SetActive(true);
            playPanel.SetActive(false);

            //UI
            SetUpdateButtonState(true);

            unlockBuyCostText.text = VehicleInfo.instance.unlockCost[curSelect] + "coins";
            unlockAchieveText.text = Achievement.GetAchievementInfo(VehicleInfo.instance.unlockAchievement[curSelect]).name;
        }

        var vehicle = VehicleInfo.instance.vehicleModels[curSelect].GetComponent<Vehicle>();
        // The prefab's skill value, cast to int, indexes the SkillNameDesc.text table.
        SkillText.text = "Skill: " + SkillNameDesc.text[(int)vehicle.skill];
        vehicleNameText.text = VehicleInfo.instance.vehicleNames[curSelect];

        // Applies the stored levels for curSelect first, so the upgraded values that
        // CalcAttrRateUpgraded reads are current.
        vehicle.ApplyLevelUp(curSelect);

        // One pass per attribute id: attrRate gets the unupgraded value and attrLevelRate the
        // upgraded one.
        for (int i=0;i<6; i++)
        {
            attrRate[i].fillAmount = CalcAttrRateBase(vehicle, i);
            attrLevelRate[i].fillAmount = CalcAttrRateUpgraded(vehicle, i);
        }
    }

    /// <summary>
    /// Sums the area under a step curve. Each point's x is a breakpoint, and its y holds over the
    /// span since the previous x, starting from 0. For example, (10, 2) and (30, 1) give 10*2 +
    /// 20*1 = 40. Points are expected in ascending x, and an empty array gives 0.
    /// </summary>
    float CalcAccelValue(Vector2[] shiftAccel)
    {
        float prev = 0.0f;
        float curv = 0.0f;

        for (int i = 0; i < shiftAccel.Length; i++)
        {
            var part = shiftAccel[i].x - prev;
            prev = shiftAccel[i].x;

            var area = part * shiftAccel[i].y;
            curv += area;
        }

        return curv;
    }

    /// <summary>
    /// Tween callback that floors the animated value for the main menu's coin label.
    /// </summary>
    public void CallbackCoinChange(float value)
    {
        int val = Mathf.FloorToInt(value);
        MainMenuUI.instance.coinText.text = val.ToString();
    }

    /// <summary>
    /// Unpacks the value tweened by AttrUpgrade: the hundreds select the bar and the remainder is
    /// its fill. For example, 301.75 gives index 3 and a rate near 0.75. The upgrade sound plays on
    /// every tween update.
    /// </summary>
    public void CallbackRateChange(float value)
    {
        int index = (int)(value / 100.0f);
        float rate = value - (index * 100);

        attrLevelRate[index].fillAmount = rate;

        SoundController.instance.PlayUpgrade();
    }

    /// <summary>
    /// Charges the next-level cost, raises the attribute, saves, and reapplies the levels to the
    /// prefab's Vehicle. It then animates the coins and that attribute's bar and refreshes its
    /// button. When coins fall short, it returns before any change.
    /// </summary>
    void AttrUpgrade(int attrId)
    {
        VehicleInfo.instance.data.curSelection = curSelect;

        int cost = VehicleInfo.LevelUpCost[attrId] * (VehicleInfo.instance.GetLevel(curSelect, attrId) + 1);
        int currency = PlayerPrefs.GetInt("Coin", 0);

        if (cost > currency)
            return;
        else
        {
            currency -= cost;
            VehicleInfo.instance.AddLevel(curSelect, attrId);

            PlayerPrefs.SetInt("Coin", currency);
            VehicleInfo.instance.Save();


            var vehicle = VehicleInfo.instance.vehicleModels[curSelect].GetComponent<Vehicle>();
            vehicle.ApplyLevelUp(VehicleInfo.instance.data.curSelection);

            iTween.ValueTo(this.gameObject, iTween.Hash(
                "from", (float)(cost + currency), "to", (float)currency,
                "time", 0.5f,
                "onupdate", "CallbackCoinChange")
                );

            var rate = CalcAttrRateUpgraded(vehicle, attrId);
            // A single float is tweened, so attrId * 100 is added to both ends to carry the bar
            // index to CallbackRateChange. Fills stay within 0 to 1 and never reach the next
            // hundred; for example, attrId 2 moving from 0.4 to 0.6 tweens 200.4 to 200.6.
            iTween.ValueTo(this.gameObject, iTween.Hash(
                "from", attrLevelRate[attrId].fillAmount + attrId * 100.0f, "to", rate + attrId * 100.0f,
                "time", 0.5f,
                "onupdate", "CallbackRateChange")
                );

            // For attrId above 0 only that button is redrawn; attrId 0 redraws them all.
            SetUpdateButtonState(false, attrId);

            SoundController.instance.PlayPowerPickUp();
        }
    }

    /// <summary>
    /// Maps each upgraded value onto a 0 to 1 bar by subtracting a floor, dividing by a span and
    /// clamping. For example, turboSpeed 150 gives (150 - 100) / 100 = 0.5, and 250 clamps to 1.
    /// Skill is level over 5 and is not clamped. An id outside the cases gives 0.
    /// </summary>
    float CalcAttrRateUpgraded(Vehicle vehicle, int attrId)
    {
        float rate = 0.0f;

        switch (attrId)
        {
            case (int)VehicleInfo.eAttrId.speed:
                rate = Mathf.Clamp01((vehicle.turboSpeed - 100.0f) / 100.0f);
                break;
            case (int)VehicleInfo.eAttrId.turning:
                rate = Mathf.Clamp01((vehicle.turnSpeedScale - 0.2f) / 0.5f);
                break;
            case (int)VehicleInfo.eAttrId.accel:
                rate = Mathf.Clamp01((CalcAccelValue(vehicle.shiftAccel) - 10.0f) / 30.0f);
                break;
            case (int)VehicleInfo.eAttrId.brake:
                rate = Mathf.Clamp01((vehicle.brakeAccel - 80.0f) / 220.0f);
                break;
            case (int)VehicleInfo.eAttrId.gasoline:
                rate = Mathf.Clamp01((vehicle.maxGasoline - 35.0f) / 30.0f);
                break;
            case (int)VehicleInfo.eAttrId.skill:
                rate = vehicle.skillLevel / 5.0f;
                break;
        }

        return rate;
    }

    /// <summary>
    /// Uses the same floors and spans as CalcAttrRateUpgraded but on the unupgraded base values, so
    /// the two bars share one scale. Skill has no base value and reads 0.
    /// </summary>
    float CalcAttrRateBase(Vehicle vehicle, int attrId)
    {
        float rate = 0.0f;

        switch (attrId)
        {
            case (int)VehicleInfo.eAttrId.speed:
                rate = Mathf.Clamp01((vehicle.baseTurboSpeed - 100.0f) / 100.0f);
                break;
            case (int)VehicleInfo.eAttrId.turning:
                rate = Mathf.Clamp01((vehicle.baseTurnSpeedScale - 0.2f) / 0.5f);
                break;
            case (int)VehicleInfo.eAttrId.accel:
                rate = Mathf.Clamp01((CalcAccelValue(vehicle.baseShiftAccel) - 10.0f) / 30.0f);
                break;
            case (int)VehicleInfo.eAttrId.brake:
                rate = Mathf.Clamp01((vehicle.baseBrakeAccel - 80.0f) / 220.0f);
                break;
            case (int)VehicleInfo.eAttrId.gasoline:
                rate = Mathf.Clamp01((vehicle.baseGasoline - 35.0f) / 30.0f);
                break;
            case (int)VehicleInfo.eAttrId.skill:
                rate = 0.0f;
                break;
        }

        return rate;
    }
}
