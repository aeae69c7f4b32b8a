/*
 * Draws a countdown bar and a "description - Ns" label for an objective time limit raised through
 * EventManager. SetObjectiveTimeLimit stores the limit and back-dates the start time. Update
 * redraws every frame while active and hides everything when time runs out or the hide event
 * fires.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;

public class MissionTimeSliderUI : MonoBehaviour 
{
	public Text ObjectiveDescriptionText;
	public Image TimeSlider;
    private Image sliderBack;

	float timeLimit;
	string objectiveDescription;
	float startTime;
	bool active;
	StringBuilder objectiveStringBuilder;

    private void OnEnable()
	{
		EventManager.OnSetObjectiveTimeLimit += SetObjectiveTimeLimit;
        EventManager.OnHideObjectiveTimeLimit += OnHideObjectiveTimeLmit;
    }

    private void OnDestroy()
	{
		EventManager.OnSetObjectiveTimeLimit -= SetObjectiveTimeLimit;
        EventManager.OnHideObjectiveTimeLimit -= OnHideObjectiveTimeLmit;
    }

	private void Awake()
	{
        sliderBack = GetComponent<Image>();
        // Starts hidden. Components are disabled rather than the GameObject, so Update and the
        // event subscriptions stay live.
        SetActive(false);
    }

    private void Update()
	{
		if(active == false)
		{
			return;
		}

		if(TimeSlider != null)
		{
			float remainingTime = timeLimit - (Time.time - startTime);
			TimeSlider.fillAmount = Mathf.Clamp01(remainingTime / timeLimit);

			objectiveStringBuilder = new StringBuilder(objectiveDescription, 30);
			
			objectiveStringBuilder.Append(" - ");
			// The int cast truncates, so 4.9 seconds shows as 4s.
			objectiveStringBuilder.Append((int)remainingTime);
			objectiveStringBuilder.Append("s");
			
			ObjectiveDescriptionText.text = objectiveStringBuilder.ToString();

			if(remainingTime <= 0)
			{
                SetActive(false);
            }
		}
	}

	private void SetObjectiveTimeLimit(float _timeLimit, float _remainingTime, string _objectiveDescription)
	{
        timeLimit = _timeLimit;
        objectiveDescription = _objectiveDescription;
        // Back-dates the start so time already used is counted: a limit of 60 with 45 remaining at
        // Time.time 100 gives a start of 85, so Update shows 45s and a fill of 0.75.
        startTime = Time.time - (_timeLimit - _remainingTime);
		
		SetActive(true);
    }

    private void OnHideObjectiveTimeLmit()
    {
        SetActive(false);
    }

	private void SetActive(bool value)
	{
        active = value;
		TimeSlider.enabled = value;
        ObjectiveDescriptionText.enabled = value;
        sliderBack.enabled = value;
    }
}
