/*
 * Response carrying CompositeSkillData items; Default() sets an empty array rather than null, so a
 * loop over items runs zero times.
 */
namespace ResponseLocal
{
	public class GetComposeSkillListResponseData : BaseResponseData
	{
		public CompositeSkillData[] items;

		public GetComposeSkillListResponseData()
		{
		}

		protected override void DefaultSetup()
		{
			base.DefaultSetup();
			items = new CompositeSkillData[0];
		}

		public new static GetComposeSkillListResponseData Default()
		{
			GetComposeSkillListResponseData newData = new GetComposeSkillListResponseData();
			newData.DefaultSetup();
			return newData;
		}
	}
}
