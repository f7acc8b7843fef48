//
// THIS FILE HAS BEEN GENERATED AUTOMATICALLY
// DO NOT CHANGE IT MANUALLY UNLESS YOU KNOW WHAT YOU'RE DOING
//
// GENERATED USING THE TOOL AT
// http://github.com/playgameservices/play-games-plugin-for-unity
//
public static class GPGIds {
 /// <summary>
 /// Achievement id constants; const strings are compiled into each assembly that references them,
 /// so after changing a value those callers must be rebuilt to see it.
 /// </summary>
 public const string achievement_here_have_a_dumpling = "ACHIEVEMENT_ID_HERE_HAVE_A_DUMPLING";
 public const string achievement_tiger_claws = "ACHIEVEMENT_ID_TIGER_CLAWS";
 public const string achievement_martial_perfection = "ACHIEVEMENT_ID_MARTIAL_PERFECTION";
 public const string achievement_in_the_flash = "ACHIEVEMENT_ID_IN_THE_FLASH";
 public const string achievement_karate_kid = "ACHIEVEMENT_ID_KARATE_KID";
 public const string achievement_forced_vengeance = "ACHIEVEMENT_ID_FORCED_VENGEANCE";
 public const string achievement_broken_path = "ACHIEVEMENT_ID_BROKEN_PATH";
 public const string achievement_bloodfist = "ACHIEVEMENT_ID_BLOODFIST";
 public const string achievement_revenge_of_the_ninja = "ACHIEVEMENT_ID_REVENGE_OF_THE_NINJA";
 public const string achievement_eye_of_the_storm = "ACHIEVEMENT_ID_EYE_OF_THE_STORM";
 public const string achievement_silver_hawk = "ACHIEVEMENT_ID_SILVER_HAWK";
 /// <summary>
 /// The only leaderboard id in the class; every other constant here is an achievement id.
 /// </summary>
 public const string leaderboard_main_leaderboard = "LEADERBOARD_ID_MAIN_LEADERBOARD";
 public const string achievement_expect_no_mercy = "ACHIEVEMENT_ID_EXPECT_NO_MERCY";
 public const string achievement_martial_law = "ACHIEVEMENT_ID_MARTIAL_LAW";
 public const string achievement_bloodfist_returns = "ACHIEVEMENT_ID_BLOODFIST_RETURNS";
 public const string achievement_relentless = "ACHIEVEMENT_ID_RELENTLESS";
 public const string achievement_untouchable = "ACHIEVEMENT_ID_UNTOUCHABLE";
 public const string achievement_bullseye = "ACHIEVEMENT_ID_BULLSEYE";
 public const string achievement_shadowless_sword = "ACHIEVEMENT_ID_SHADOWLESS_SWORD";
 public const string achievement_forbidden_kingdom = "ACHIEVEMENT_ID_FORBIDDEN_KINGDOM";
 public const string achievement_blind_fury = "ACHIEVEMENT_ID_BLIND_FURY";
 public const string achievement_raging_phoenix = "ACHIEVEMENT_ID_RAGING_PHOENIX";
 public const string achievement_man_of_tai_chi = "ACHIEVEMENT_ID_MAN_OF_TAI_CHI";
 public const string achievement_last_man_standing = "ACHIEVEMENT_ID_LAST_MAN_STANDING";
 public const string achievement_best_of_the_best = "ACHIEVEMENT_ID_BEST_OF_THE_BEST";
 public const string achievement_lovely_but_deadly = "ACHIEVEMENT_ID_LOVELY_BUT_DEADLY";
 public const string achievement_shaolin_warrior = "ACHIEVEMENT_ID_SHAOLIN_WARRIOR";
 public const string achievement_enter_the_dragon = "ACHIEVEMENT_ID_ENTER_THE_DRAGON";
 public const string achievement_master_of_thunder = "ACHIEVEMENT_ID_MASTER_OF_THUNDER";
 public const string achievement_night_of_the_ninja = "ACHIEVEMENT_ID_NIGHT_OF_THE_NINJA";
}
