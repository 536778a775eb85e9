/*
 * Holds the UI references for one bonus entry, fires animator triggers on it, and swaps the button
 * sprite between activated and deactivated states while recording that state for IsActivated.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBonusPanel : MonoBehaviour
{
	public Text nameText;
	public Text descText;
	public Text costText;
	public Text countText;
	public Button buyButton;

	[Header("Картинка кнопки")]
	public Image buttonImage;
	[Header("Спрайт на активированную кнопку")]
	public Sprite spriteBoosterActivated;
	[Header("Спрайт на выключенную кнопку")]
	public Sprite spriteBoosterDisactivated;


	public Transform bonusIcon;

	public BonusScript bonus;

	private Animator anim;

	void Awake()
	{
		anim = GetComponent<Animator> ();
	}

	public void Select()
	{
		anim.SetTrigger ("Select");
	}

	public void Trigger(string trigger)
	{
		anim.SetTrigger(trigger);
	}

	/// <summary>
	/// Starts false, but buttonImage keeps its scene sprite until Activate or Disactivate is first
	/// called.
	/// </summary>
	private bool isActivated;
	public bool IsActivated { get { return isActivated; } }

	public void Activate()
	{
		isActivated = true;

		buttonImage.sprite = spriteBoosterActivated;
	}

	public void Disactivate()
	{
		isActivated = false;
		
		buttonImage.sprite = spriteBoosterDisactivated;
	}
}
