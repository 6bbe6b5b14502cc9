/*
 * Shows one objective's icon, name, description and progress, switching between a progress bar and
 * completed text. Awake finds the widgets among direct children by exact name, so SetObjective and
 * Update need those children present. In the idle state Update copies live progress into the bar.
 * DoGameOverAnimation instead resets the bar to 0, and Update then fills it over time until it
 * reaches the objective's progress and stops.
 */
using UnityEngine;
using Fenrivel.Objectives;

namespace Fenrivel.HUD{
    public class ObjectiveTab: MonoBehaviour
    {
        private UISprite _icon;
        private UISlider _sliderBar;
        private UILabel _name;
        private UILabel _description;
        private UILabel _completed;
        private ObjectiveBase _objective;
        public enum EAnimatedState{
        	EAS_IDLE,
        	EAS_ACTIVE,
        	EAS_DONE
        }

        private EAnimatedState _state = EAnimatedState.EAS_IDLE;

        private void Awake()
        {
            // Only direct children are searched; a child with any other name leaves its field
            // null.
            foreach (Transform child in transform)
            {
                GameObject go = child.gameObject;
                switch (go.name)
                {
                    case "Icon":
                        _icon = go.GetComponent(typeof(UISprite)) as UISprite;
                        break;

                    case "Progress Bar":
                        _sliderBar = go.GetComponent(typeof(UISlider)) as UISlider;
                        break;

                    case "Name":
                        _name = go.GetComponent(typeof(UILabel)) as UILabel;
                        break;

                    case "Desc":
                        _description = go.GetComponent(typeof(UILabel)) as UILabel;
                        break;

                    case "Completed":
                        _completed = go.GetComponent(typeof(UILabel)) as UILabel;
                        break;
                }
            }
        }

        public void SetObjective(ObjectiveBase objective)
        {
            _objective = objective;
            _name.text = objective.GetName();
            _description.text = objective.GetDescription();
            _icon.spriteName = objective.GetIconName();
            _sliderBar.sliderValue = objective.GetProgress();
            // Completed objectives show only the label; all others show only the bar.
            if(_objective.GetObjectiveState() == ObjectiveInfo.EState.DONE)
				ShowCompletedTextOnly();
			else{
				ShowSliderOnly();
			}
        }
        
        private void ShowSliderOnly(){
			_completed.gameObject.SetActive(false);
			_sliderBar.gameObject.SetActive(true);
		}
		
		private void ShowCompletedTextOnly(){
			_completed.gameObject.SetActive(true);
			_sliderBar.gameObject.SetActive(false);
		}
		
		public EAnimatedState GetCurrentAnimatedState()
		{
			return _state;
		}

        public void DoGameOverAnimation()
        {
        	// Nothing in this class sets the state back to EAS_IDLE, and SetObjective keeps the
        	// current state.
        	_state = EAnimatedState.EAS_ACTIVE;
        	_sliderBar.sliderValue = 0f;
        	ShowSliderOnly();
        }

		public void Update () {
			if(_objective!=null){
	        	if(_state == EAnimatedState.EAS_IDLE){
	        		_sliderBar.sliderValue = _objective.GetProgress();
	        		if(_sliderBar.sliderValue >= 1f){
	        			_sliderBar.gameObject.SetActive(false);
	        			_completed.gameObject.SetActive(true);
	        		}
	        	}
	        	else if(_state != EAnimatedState.EAS_DONE){
	        		// The bar gains one full unit per second. For progress 0.6 at 0.016 seconds
	        		// per frame that takes about 38 frames, after which the bar is set to exactly
	        		// 0.6 and the state becomes EAS_DONE.
	        		_sliderBar.sliderValue += Time.deltaTime;
	        		if(_sliderBar.sliderValue >= _objective.GetProgress()){
	        			_sliderBar.sliderValue = _objective.GetProgress();
	        			_state = EAnimatedState.EAS_DONE;
	        			
	        			// The completed text replaces the bar only when the final value is full.
	        			if(_sliderBar.sliderValue >= 1f)
							ShowCompletedTextOnly();
	        		}
	        	}
	        }
		}
    }
}
