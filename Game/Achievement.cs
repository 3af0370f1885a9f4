/// <summary>
/// The different achievements.
/// </summary>
public enum Achievement
{
	/// <summary>
	/// Each member carries its name string in the AchievementName attribute, apart from its
	/// identifier, and the two need not match letter for letter: OoohShiny carries "Ooooh_shiny".
	/// </summary>
	[AchievementName("Best_friends_forever")]
	BestFriendsForever,

	[AchievementName("Bouncy")]
	Bouncy,

	[AchievementName("Hot_Stuff")]
	HotStuff,

	[AchievementName("Cool_party")]
	CoolParty,

	[AchievementName("Draw_bridge")]
	DrawBridge,

	[AchievementName("Pave_the_way")]
	PaveTheWay,

	[AchievementName("Fun_gus")]
	FunGus,

	[AchievementName("God_mode")]
	GodMode,

	[AchievementName("Hot_puttato")]
	HotPuttato,

	[AchievementName("Its_a_secret")]
	ItsASecret,

	[AchievementName("One_small_step")]
	OneSmallStep,

	[AchievementName("Ooooh_shiny")]
	OoohShiny,

	/// <summary>
	/// No explicit values are given, so members are numbered from 0 in declaration order. Inserting
	/// or reordering a member changes the number of every member after it, including these three
	/// time trial tiers.
	/// </summary>
	[AchievementName("Time_trial_bronze")]
	TimeTrialBronze,

	[AchievementName("Time_trial_silver")]
	TimeTrialSilver,

	[AchievementName("Time_trial_gold")]
	TimeTrialGold,

	[AchievementName("Yellow_submarine")]
	YellowSubmarine,

	[AchievementName("Blue_green_swirly")]
	BlueGreenSwirly,

	[AchievementName("Yellow_orange_swirly")]
	YellowOrangeSwirly,

	[AchievementName("Hole_in_one")]
	HoleInOne,

	[AchievementName("Sticky")]
	Sticky,

	[AchievementName("High_five")]
	HighFive,

	[AchievementName("Boxing_match")]
	BoxingMatch,

	[AchievementName("My_swirly")]
	MySwirly,

	[AchievementName("Toucan_play_at_that_game")]
	ToucanPlayAtThatGame,

	[AchievementName("Purple_and_pink_swirly")]
	PurpleAndPinkSwirly,

	[AchievementName("Ill_be_back")]
	IllBeBack,

	/// <summary>
	/// Adding new members after this one leaves every earlier number unchanged.
	/// </summary>
	[AchievementName("Unlikely_trio")]
	UnlikelyTrio
}
