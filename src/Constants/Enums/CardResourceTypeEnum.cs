/*
 * Names card model kinds, one member per card type. The members are numbered implicitly from 0 in
 * listed order, so inserting or reordering a member shifts the number of every member after it.
 */
namespace velvivan.Constants.Enums
{
	public enum CardResourceTypeEnum
	{
		AdviceCardModel,
		AvailableMapsCardModel,
		BookCardModel,
		CoupleInvitationCardModel,
		CurrentMapCardModel,
		DailyCoupleUserActivityCardModel,
		DailyNewsCardModel,
		DatingCardModel,
		DictionaryCardModel,
		IdeaCardModel,
		InitialQuizCardModel,
		MakePremiumCardModel,
		MakePremiumWebinarCardModel,
		MovieCardModel,
		NewUserCardModel,
		NexStepCardModel,
		NoaCardModel,
		PillCardModel,
		PodcastCardModel,
		PromotionCardModel,
		QuizCardModel,
		QuoteCardModel,
		TvShowCardModel,
		VideoCardModel
	}
}
