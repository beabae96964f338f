using UnityEngine;
using UniRx;

//DishWashingGameController = the driver of DishWashingView, DishPlacingView and RobotFixingView
public class DishWashingGameController : MonoBehaviour
{
	public DishWashingView viewWashing;
	public DishPlacingView viewPlacing;
	public RobotFixingView viewRobot;

	//private data members
	private CompositeDisposable disposables;
	private DishWashingStage shownStage = DishWashingStage.None;

	private void OnEnable()
	{
		//Subscribe for Messages with ids 401, 405 and 404
		disposables = new CompositeDisposable();
		MessageBroker.Default.Receive<MessageBase>()
			.Where(msg => msg.id == MessageData.EVENT_SET_GAME_STAGES)
			.Subscribe(msg => OnMessage(msg))
			.AddTo(disposables);

		MessageBroker.Default.Receive<MessageBase>()
			.Where(msg => msg.id == MessageData.EVENT_STAGE_FINISHED)
			.Subscribe(msg => OnMessage(msg))
			.AddTo(disposables);

		MessageBroker.Default.Receive<MessageBase>()
			.Where(msg => msg.id == MessageData.EVENT_SWITCH_BUTTON_DONE)
			.Subscribe(msg => OnMessage(msg))
			.AddTo(disposables);
	}

	private void OnDisable()
	{
		//Dispose subscriptions
		disposables.Dispose();
	}

	private void OnMessage(MessageBase msg)
	{
		if (msg.id == MessageData.EVENT_SET_GAME_STAGES) {
			// data holds the new stage and data2 the stage being left. All three views are told
			// both; each one shows or hides its own canvas by the stage.
			if ((DishWashingStage)msg.data2 != DishWashingStage.None) {
				viewWashing.SetPrevStage((DishWashingStage)msg.data2);
				viewPlacing.SetPrevStage((DishWashingStage)msg.data2);
				viewRobot.SetPrevStage((DishWashingStage)msg.data2);
				viewWashing.CallHideStage();
				viewPlacing.CallHideStage();
				viewRobot.CallHideStage();
			}

			if ((DishWashingStage)msg.data != DishWashingStage.None) {
				viewWashing.SetCurrentStage((DishWashingStage)msg.data);
				viewPlacing.SetCurrentStage((DishWashingStage)msg.data);
				viewRobot.SetCurrentStage((DishWashingStage)msg.data);
				viewWashing.CallShowStage();
				viewPlacing.CallShowStage();
				viewRobot.CallShowStage();
			}
			shownStage = (DishWashingStage)msg.data;
		}

		if (msg.id == MessageData.EVENT_STAGE_FINISHED) {
			DishWashingGameManager.Instance.NextStage((DishWashingStage)msg.data);
		}

		if (msg.id == MessageData.EVENT_SWITCH_BUTTON_DONE) {
			// The robot view ends WiresFixing and RobotCongartulation with 404 and no stage: the
			// stage shown is the one that ended.
			DishWashingGameManager.Instance.NextStage(shownStage);
		}
	}
}
