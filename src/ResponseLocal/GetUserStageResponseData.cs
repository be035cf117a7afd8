/*
 * Response listing UserStageData as stages; Default() gives an empty stages array and a null
 * error.
 */
namespace ResponseLocal
{
	public class GetUserStageResponseData : BaseResponseData
	{
		public UserStageData[] stages;

		public GetUserStageResponseData()
		{
		}

		protected override void DefaultSetup()
		{
			base.DefaultSetup();
			stages = new UserStageData[0];
		}

		public new static GetUserStageResponseData Default()
		{
			GetUserStageResponseData newData = new GetUserStageResponseData();
			newData.DefaultSetup();
			return newData;
		}
	}
}
