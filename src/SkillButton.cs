/*
 * Shows one skill's state on a UI button and casts the skill when the button is pressed while the
 * skill is Ready. Update polls the skill every frame and switches the ready and active objects,
 * the label and the fill image to match its state. Nothing is shown or cast until SetSkill
 * supplies a skill.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SkillButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public Image processImage;
    public GameObject ready;
    public GameObject active;

    public Text processText;

    Skill skill;
    float skillPointRate;

    public void Awake()
    { }

    public void SetSkill(Skill s)
    {
        skill = s;
    }

    public void OnPointerUp(PointerEventData data)
    {
    }

    public void OnPointerDown(PointerEventData data)
    {
        // A press does nothing before SetSkill is called, or while the skill is Casting or
        // Recovering.
        if (null != skill)
        {
            if (skill.state == SkillState.Ready)
            {
                skill.Cast();
            }
        }
    }

    void Update()
    {
        if (null == skill)
        {
            return;
        }

        if (skill.state == SkillState.Ready)
        {
            ready.SetActive(true);
            active.SetActive(false);
            processText.text = "Click!";
            processImage.fillAmount = 0;
        }
        else if(skill.state == SkillState.Casting)
        {
            ready.SetActive(false);
            active.SetActive(true);
            // The remaining cast time is shown with one decimal, so 2.37 reads "2.4"; at zero or
            // below the label is blank.
            if (skill.castTimer > 0)
            {
                processText.text = skill.castTimer.ToString("f1");
            }
            else
            {
                processText.text = string.Empty;
            }
            processImage.fillAmount = 0;
        }
        else if (skill.state == SkillState.Recovery)
        {
            ready.SetActive(false);
            active.SetActive(false);
            skillPointRate = skill.curSkillPoint / skill.maxSkillPoint;
            var rate = processImage.fillAmount;
            const float speed = 0.5f;
            // The fill eases toward the skill point ratio at 0.5 per second instead of jumping.
            // From 0.2 toward 0.8 with a 0.02 s frame it becomes 0.21, and the clamp below keeps
            // it from passing the target. Within 0.01 of the target it snaps to the exact ratio.
            if (Mathf.Abs(rate - skillPointRate) > 0.01f)
            {
                if (skillPointRate > rate)
                {
                    rate += Time.deltaTime * speed;
                    if (rate > skillPointRate)
                    {
                        rate = skillPointRate;
                    }
                }
                else
                {
                    rate -= Time.deltaTime * speed;
                    if (rate < skillPointRate)
                    {
                        rate = skillPointRate;
                    }
                }
                processImage.fillAmount = rate;
            }
            else
            {
                processImage.fillAmount = skillPointRate;
            }
            // The label follows the displayed fill, not the raw ratio, so a fill of 0.21 reads
            // "21%".
            processText.text = (processImage.fillAmount * 100).ToString("f0") + "%";
        }
    }
}
