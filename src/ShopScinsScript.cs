/*
 * Runs the skin shop carousel: it spawns one display character per skin in a row at a far-off
 * spawn point, glides an orthographic camera between them, and shows the buy, choose,
 * in-app-purchase or inactive button for the skin in view. Purchases are stored in PlayerPrefs as
 * an int flag per skin name under a fixed prefix, and the chosen skin's name is stored under
 * "UsingScin". Init must run before the paging and buying methods, because they index into the
 * spawned list; Start and BuyIAP call it when needed. Paging past either end reorders that list,
 * so skins are found by name and not by ScinManager index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShopScinsScript : MonoBehaviour {
    [Header("Камера скинов")]
    public Camera scinsCamera;
    /// <summary>
    /// World-space rectangle the skins camera sees. Its width sets the spacing between characters
    /// and its height sets the vertical framing offset.
    /// </summary>
    Bounds scinsCameraBounds;
    /// <summary>
    /// Twice the camera's view width, so when one character is centred its neighbours lie well
    /// outside the frame.
    /// </summary>
    float distanceBetweenCharackters;
    [Header("Менеджер скинов")]
    public ScinManager scinManager;
    [Header("Префаб персонажа")]
    public Charackter charackterPrefab;
    [Header("Где будут создаваться персонажи со скинами")]
    public Vector3 creationPos = Vector3.one * 10000;
    /// <summary>
    /// Index into spawnedCharackters, not into ScinManager, of the skin currently framed.
    /// </summary>
    int selectedScin;
    bool inited = false;
    [Header("Скорость камеры на переключении")]
    public float scinsCameraSpeed = 50;
    [Range(0, 1)]
    public float positionOffset;
    [Header("Текст стоимости скина")]
    public Text scinCostText;
    /// <summary>
    /// Carousel order. It starts in ScinManager order and is reshuffled by wrapping in ShowNextScin
    /// and ShowPrevScin.
    /// </summary>
    List<ScinItem> spawnedCharackters = new List<ScinItem>();
    public Button chooseButton;
    public Button buyButton;
    public Button inactiveButton;
    public Button IAPButton;
    string scinPrefsPrefix = "skinBuyed";

    void Start() {
        if (!inited)
            Init();
    }

    void Init() {
        if (inited)
            return;
        scinsCameraBounds = scinsCamera.OrthographicBounds();
        distanceBetweenCharackters = scinsCameraBounds.size.x * 2;
        for (int i = 0; i < ScinManager.Instance.GetScinsCount; i++) {
            // Characters are laid out along +x from creationPos. With a view 20 units wide the
            // spacing is 40, so skin 2 lands at creationPos + (80,0,0).
            var ch = Instantiate(charackterPrefab, creationPos + Vector3.right * distanceBetweenCharackters * i, Quaternion.identity);
            ch.GetComponent<Animator>().SetBool("Move", true);
            spawnedCharackters.Add(ch.GetComponent<ScinItem>());
            // Both components are disabled so the display figures only play their walk animation.
            ch.enabled = false;
            var scinComponent = ch.GetComponent<ScinItem>();
            scinComponent.enabled = false;
            scinComponent.SetScin(ScinManager.Instance.GetScin(i));
        }
        scinsCamera.transform.position = GetScinCameraPosition(selectedScin);
        // On first launch no chosen skin is stored, so the first skin becomes the chosen one and
        // is marked bought.
        if (PlayerPrefs.GetString("UsingScin", string.Empty) == string.Empty) {
            PlayerPrefs.SetString("UsingScin", spawnedCharackters[0].ScinSet.name);
            PlayerPrefs.SetInt(scinPrefsPrefix + spawnedCharackters[0].ScinSet.name, 1);
        }
        SelectCurrent();
        UpdateScinCostText();
        inited = true;
    }

    /// <summary>
    /// The camera sits 10 units toward -z from the character and is raised by positionOffset times
    /// the view height. For example, a height of 10 and an offset of 0.3 lift it 3 units.
    /// </summary>
    public Vector3 GetScinCameraPosition(int scinNumber) {
        return spawnedCharackters[scinNumber].transform.position + Vector3.back * 10 + Vector3.up * scinsCameraBounds.size.y * positionOffset;
    }

    /// <summary>
    /// On the first enable this runs before Start, while the list is still empty. The Count check
    /// and the early return in UpdateScinCostText keep it from indexing the empty list.
    /// </summary>
    public void OnEnable() {
        SelectCurrent();
    }

    /// <summary>
    /// Override sections scin to current scin.
    /// </summary>
    public void SelectCurrent() {
        Debug.Log("Scin shop opened");
        Debug.Log("Using scin = " + PlayerPrefs.GetString("UsingScin", string.Empty));
        // Snaps the camera to the chosen skin instead of gliding. A name that is missing or
        // unknown falls back to index 0.
        selectedScin = FindScinByName(PlayerPrefs.GetString("UsingScin", string.Empty));
        if (spawnedCharackters.Count > selectedScin)
            scinsCamera.transform.position = GetScinCameraPosition(selectedScin);
        UpdateScinCostText();
    }

    /// <summary>
    /// Linear search by skin name over the current carousel order. It returns 0 for an empty or
    /// unmatched name.
    /// </summary>
    public int FindScinByName(string scinName) {
        if (scinName == string.Empty)
            return 0;
        for (int i = 0; i < spawnedCharackters.Count; i++) {
            if (spawnedCharackters[i].ScinSet.name == scinName)
                return i;
        }
        return 0;
    }

    public void ShowNextScin() {
        // Wrapping forward moves the last character to slot 0 and places the others to its right
        // in their old order, so the camera keeps moving right. For example, stepping past C in
        // [A,B,C] gives [C,A,B], with A one spacing right of C, and selection 1 frames A.
        if (++selectedScin >= ScinManager.Instance.GetScinsCount) {
            var spawnedNewList = new List<ScinItem>();
            spawnedNewList.Add(spawnedCharackters[selectedScin - 1]);
            for (int i = 0; i < selectedScin - 1; i++) {
                spawnedCharackters[i].transform.position = spawnedCharackters[selectedScin - 1].transform.position + Vector3.right * distanceBetweenCharackters * (i + 1);
                spawnedNewList.Add(spawnedCharackters[i]);
            }
            spawnedCharackters = spawnedNewList;
            selectedScin = 1;
        }
        UpdateScinCostText();
    }

    public void ShowPrevScin() {
        // Wrapping backward moves every character except slot 0 to its left and then re-sorts the
        // list by x. For example, with [A,B,C], C goes one spacing left of A and B goes two.
        // Sorting gives [B,C,A], and Count-2 = 1 frames C.
        if (--selectedScin < 0) {
            int offset = 0;
            for (int i = spawnedCharackters.Count-1; i > 0; i--) {
                offset++;
                spawnedCharackters[i].transform.position = spawnedCharackters[0].transform.position + Vector3.right * -distanceBetweenCharackters * offset;
            }
            spawnedCharackters.Sort((a, b) => {
                if (a.transform.position.x < b.transform.position.x)
                    return -1;
                return 1;
            });
            selectedScin = spawnedCharackters.Count-2;
        }
        UpdateScinCostText();
    }

    /// <summary>
    /// A skin counts as bought when its prefixed int is non-zero. A missing key reads as 0.
    /// </summary>
    public bool IsScinSetBuyed(ScinSet scinSet) {
        return PlayerPrefs.GetInt(scinPrefsPrefix + scinSet.name, 0) != 0;
    }
    /// <summary>
    /// Marks every onlyForIAP skin bought at once. It can run before Start, hence the Init call.
    /// </summary>
    public void BuyIAP() {
        Debug.LogError("Skin Buyed");
        if (!inited)
            Init();
        for (int i = 0; i < spawnedCharackters.Count; i++) {

            Debug.LogError(i+1+" spawnedCharackters[i].ScinSet.name "+ ScinManager.Instance.FindScinByName(spawnedCharackters[i].ScinSet.name).onlyForIAP+" "+ scinPrefsPrefix);
            if (ScinManager.Instance.FindScinByName(spawnedCharackters[i].ScinSet.name).onlyForIAP) {
                PlayerPrefs.SetInt(scinPrefsPrefix + spawnedCharackters[i].ScinSet.name, 1);
            }
        }
    }

    /// <summary>
    /// Chooses one of four button states. An IAP-only unbought skin shows the IAP button. Any other
    /// unbought skin shows its price and the buy button. A bought skin in use shows the inactive
    /// button, and any other bought skin shows the choose button.
    /// </summary>
    public void UpdateScinCostText() {
        if (selectedScin < 0 || spawnedCharackters.Count == 0)
            return;
        Debug.Log(spawnedCharackters[selectedScin].ScinSet.name + " buyed " + IsScinSetBuyed(spawnedCharackters[selectedScin].ScinSet));
        if (ScinManager.Instance.FindScinByName(spawnedCharackters[selectedScin].ScinSet.name).onlyForIAP && !IsScinSetBuyed(spawnedCharackters[selectedScin].ScinSet)) {
            IAPButton.gameObject.SetActive(true);
            buyButton.gameObject.SetActive(false);
            chooseButton.gameObject.SetActive(false);
            inactiveButton.gameObject.SetActive(false);
        }
        else {
            IAPButton.gameObject.SetActive(false);
            if (!IsScinSetBuyed(spawnedCharackters[selectedScin].ScinSet)) {
                scinCostText.text = spawnedCharackters[selectedScin].ScinSet.cost.ToString();
                buyButton.gameObject.SetActive(true);
                chooseButton.gameObject.SetActive(false);
                inactiveButton.gameObject.SetActive(false);
            }
            else {
                buyButton.gameObject.SetActive(false);
                if (spawnedCharackters[selectedScin].ScinSet.name == PlayerPrefs.GetString("UsingScin")) {
                    chooseButton.gameObject.SetActive(false);
                    inactiveButton.gameObject.SetActive(true);
                }
                else {
                    chooseButton.gameObject.SetActive(true);
                    inactiveButton.gameObject.SetActive(false);
                }
            }
        }
    }

    public void ChooseScin() {
        Debug.Log("ChooseScin");
        // Only a bought skin can become the stored UsingScin. The buttons are refreshed either
        // way.
        if (IsScinSetBuyed(spawnedCharackters[selectedScin].ScinSet)) {
            Debug.Log(spawnedCharackters[selectedScin].ScinSet.name);
            PlayerPrefs.SetString("UsingScin", spawnedCharackters[selectedScin].ScinSet.name);
        }
        UpdateScinCostText();
    }

    public void BuyScin() {
        Debug.Log("BuyScin");
        // Because of the short-circuit, coins are only spent on an unbought skin, and the flag is
        // only set when UseCoins succeeds.
        if (!IsScinSetBuyed(spawnedCharackters[selectedScin].ScinSet) && ShopScript.Instance.UseCoins(spawnedCharackters[selectedScin].ScinSet.cost)) {
            PlayerPrefs.SetInt(scinPrefsPrefix + spawnedCharackters[selectedScin].ScinSet.name, 1);
        }
        UpdateScinCostText();
    }

    void Update() {
        // Each frame the camera covers deltaTime*speed of the remaining distance. At speed 50 and
        // 60 fps that is about 0.83, so it settles within a few frames.
        scinsCamera.transform.position = Vector3.Lerp(scinsCamera.transform.position, GetScinCameraPosition(selectedScin), Time.deltaTime * scinsCameraSpeed);
    }
}
