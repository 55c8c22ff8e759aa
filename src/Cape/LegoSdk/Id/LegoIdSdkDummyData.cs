/*
 * Provides six fixed text values: a message prefix, four JSON documents, and a cookie header
 * string. The four JSON documents are shaped as a login reply, a logout reply, a mission list and
 * a mission completion reply. None of the values is computed, so each is exactly the text any
 * reader receives. The JSON sits inside verbatim strings, where each doubled quote becomes one
 * quote and backslashes stay literal. Edits must keep that doubling: a lone quote ends the C#
 * string and fails to compile. A quote inside a JSON value also needs a backslash before its
 * doubled pair, or the JSON itself breaks.
 */
namespace Cape.LegoSdk.Id
{
	/// <summary>
	/// Declares only static fields and no constructor logic, so nothing depends on instance state
	/// and every value is read through the type name. The fields are static readonly rather than
	/// const. Their values are therefore bound when the type initializes, instead of being copied
	/// into calling assemblies at compile time. Editing a string here changes what callers see
	/// without recompiling them.
	/// </summary>
	public class LegoIdSdkDummyData
	{
		/// <summary>
		/// Banner text ending in two line breaks, so anything appended after it starts after one
		/// blank line; trimming the combined text would remove that gap.
		/// </summary>
		public static readonly string DUMMY_MESSAGE_PREFIX = "!!!! EDITOR DUMMY DATA !!!!\n\n";
		/// <summary>
		/// JSON object with a Success flag and a Data object describing one signed-in account. Data
		/// holds the name, several boolean flags, an AuthorizationLevel object with a Name and a
		/// numeric Level, age, country, and one-element Profiles and SocialIds arrays of objects.
		/// DateOfBirth and LastAuthenticated use the \/Date(n)\/ form, where n is milliseconds
		/// since the Unix epoch, so a reader must recognise that form rather than ISO 8601. In this
		/// verbatim string each \/ stays as two characters, which JSON reads as a plain slash. Age
		/// and DateOfBirth are separate values that nothing here ties together.
		/// </summary>
		public static readonly string LOGIN_RESPONSE = @"{
    ""Success"": true,
    ""Data"": {
        ""UserName"": ""testuser1"",
        ""Authenticated"": true,
        ""NeedToActivate"": false,
        ""IsChild"": true,
        ""AuthorizationLevel"": {
            ""Name"": ""EmailPlusVerified"",
            ""Level"": 20
        },
        ""Age"": 8,
        ""DateOfBirth"": ""\/Date(1202860800000)\/"",
        ""Country"": ""DK"",
        ""Gender"": ""Male"",
        ""Email"": ""testuser@mail.example"",
        ""LastAuthenticated"": ""\/Date(1467799206000)\/"",
        ""PublicUserId"": ""2499557164854dc8b5ce7e268ce3ae73"",
        ""Avatar"": ""https://avatars.toybrand.example/api/v1/avatar/24995571-6485-4dc8-b5ce-7e268ce3ae73/globalnavigation?fallback=https://cdn.toybrand.example/r/account2/r/avatar/24995571-6485-4dc8-b5ce-7e268ce3ae73"",
        ""Profiles"": [{
            ""Version"": 1,
            ""Name"": ""legoid""
        }],
        ""SocialIds"": [{
            ""Name"": ""x"",
            ""Id"": ""x""
        }],
        ""TosVersion"": 1
    }
}";

		/// <summary>
		/// Smallest reply here: an object holding only Success set to true, with no Data member, so
		/// code reading it must not require Data to be present.
		/// </summary>
		public static readonly string LOGOUT_RESPONSE = @"{
    ""Success"": true
}";

		/// <summary>
		/// Top-level JSON array rather than an object with Success and Data, so it needs a list or
		/// array target when deserialized. It holds eight mission objects with the same field set.
		/// The last four repeat the titles, links, images and tracking names of the first four
		/// under different MissionId values, so only MissionId tells entries apart. Ids come both
		/// bare lowercase and brace-wrapped uppercase, and Guid.Parse accepts both forms. Every
		/// entry has MissionCompleted false, IsMissionRevealed true, and empty download, levelling
		/// and app texts. Descriptions contain typographic apostrophes and ellipses, so the file's
		/// encoding must be preserved.
		/// </summary>
		public static readonly string GET_REQUEST_RESPONSE = @"[
    {
        ""MissionId"": ""90f2b830-99fd-4808-9334-2a5212d7b0a9"",
        ""Title"": ""Video Hunt!"",
        ""Description"": ""Knowledge is fuel for a ninja and curiosity is the spark. Watch the video montage, then answer the questions to earn the Ninja Awareness Badge!"",
        ""LinkUrl"": ""http://www.toybrand.example/en-us/ninjago/quiz/wu-cru-mission-2"",
        ""ThumbnailImageUrl"": ""http://cache.toybrand.example/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%202/wucru_mission2_572x350.jpg?l.r2=-1262706579"",
        ""RewardTitle"": ""Ninja Awareness Badge"",
        ""RewardDownloadUrl"": """",
        ""RewardImageUrl"": ""http://cache.toybrand.example/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%202/mission2_lnj_ninjaawareness.png?l.r2=-1238053460"",
        ""RewardTeaserImageUrl"": ""http://cache.toybrand.example/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%202/mission2_lnj_ninjaawareness_tease.png?l.r2=-1844385093"",
        ""MissionCompleted"": false,
        ""IsMissionRevealed"": true,
        ""MissionTrackingName"": ""video_hunt"",
        ""IsLevellingEnabled"": false,
        ""LevelledMissionText"": """",
        ""LevelledButtonText"": """",
        ""MissionLevelledUp"": false,
        ""IsAppIntegrationEnabled"": false,
        ""AppMissionText"": """",
        ""AppMissionButtonText"": """"
    },
    {
        ""MissionId"": ""{97EFB4A8-9D87-4E0E-9C3A-5F52EF08AC88}"",
        ""Title"": ""CRU Build: Dojo of Awesome"",
        ""Description"": ""Ninjas must have room to sharpen their skills and train to battle evil. Get with friends and create a dojo even Wu could be proud of. "",
        ""LinkUrl"": ""http://www.toybrand.example/en-us/ninjago/galleries/mission-3-97efb4a89d874e0e9c3a5f52ef08ac88"",
        ""ThumbnailImageUrl"": ""http://cache.toybrand.example/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%203/wucru_mission3_572_350_v2.jpg?l.r2=272612689"",
        ""RewardTitle"": ""Dojo Master Badge"",
        ""RewardDownloadUrl"": """",
        ""RewardImageUrl"": ""http://cache.toybrand.example/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%203/mission3_lnj_dojomaster.png?l.r2=1604404745"",
        ""RewardTeaserImageUrl"": ""http://cache.toybrand.example/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%203/mission3_lnj_dojomaster_tease.png?l.r2=274590302"",
        ""MissionCompleted"": false,
        ""IsMissionRevealed"": true,
        ""MissionTrackingName"": ""cru_build_dojo_of_awesome"",
        ""IsLevellingEnabled"": false,
        ""LevelledMissionText"": """",
        ""LevelledButtonText"": """",
        ""MissionLevelledUp"": false,
        ""IsAppIntegrationEnabled"": false,
        ""AppMissionText"": """",
        ""AppMissionButtonText"": """"
    },
    {
        ""MissionId"": ""10f95133-a284-4fd1-afac-7704d6b134b1"",
        ""Title"": ""Wicked Wishes"",
        ""Description"": ""Nadakhan is a sneaky genie, a djinn, who is always giving people EXACTLY what they wish for!  In this mission, make your wishes, but take care! Choose the best wording of each wish, escape unharmed and you’ll earn the Careful Wishing Badge for your profile! Will you begin the next test, young ninja? Just click SIGN-IN and follow the steps.  Then look for the latest LEGO NINJAGO Mission. Wish carefully… When you complete it, make a note of Wu’s secret code… If you’re already a LEGO Club member, just go straight to the mission! When you’re done, return here to collect your reward."",
        ""LinkUrl"": ""http://www.toybrand.example/en-us/club/member/articles/details/ninjago-mission-jan-8ed6cfd0c1824017aeadb2598813987c"",
        ""ThumbnailImageUrl"": ""http://cache.toybrand.example/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%204/wucru_mission4_572x350_v2.jpg?l.r2=-154092842"",
        ""RewardTitle"": ""Careful Wishing Badge"",
        ""RewardDownloadUrl"": """",
        ""RewardImageUrl"": ""http://cache.toybrand.example/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%204/mission4_lnj_carefulwishing.png?l.r2=1548923401"",
        ""RewardTeaserImageUrl"": ""http://cache.toybrand.example/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%204/mission4_lnj_carefulwishing_tease.png?l.r2=-2134789889"",
        ""MissionCompleted"": false,
        ""IsMissionRevealed"": true,
        ""MissionTrackingName"": ""wicked_wishes"",
        ""IsLevellingEnabled"": false,
        ""LevelledMissionText"": """",
        ""LevelledButtonText"": """",
        ""MissionLevelledUp"": false,
        ""IsAppIntegrationEnabled"": false,
        ""AppMissionText"": """",
        ""AppMissionButtonText"": """"
    },
    {
        ""MissionId"": ""{45B6A42B-7E04-4914-9A53-DF4DF8672636}"",
        ""Title"": ""Teapots, Teapots, Teapots!"",
        ""Description"": ""Whether it’s holding your favorite drink or a dangerous genie, everyone needs a teapot. Can you construct a vessel to trap Nadakhan?"",
        ""LinkUrl"": ""http://www.toybrand.example/en-us/ninjago/galleries/mission-5-45b6a42b7e0449149a53df4df8672636"",
        ""ThumbnailImageUrl"": ""http://cache.toybrand.example/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%205/wucru_mission5_572_350_v2.jpg?l.r2=-953289649"",
        ""RewardTitle"": ""Printable Wu Beard"",
        ""RewardDownloadUrl"": """",
        ""RewardImageUrl"": ""http://cache.toybrand.example/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/updated%20reward%20thumbs/lnj_reward_printable_wu_beard.jpg?l.r2=305822472"",
        ""RewardTeaserImageUrl"": ""http://cache.toybrand.example/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/updated%20reward%20thumbs/lnj_reward_printable_wu_beard_teaser.jpg?l.r2=33928787"",
        ""MissionCompleted"": false,
        ""IsMissionRevealed"": true,
        ""MissionTrackingName"": ""teapots_teapots_teapots"",
        ""IsLevellingEnabled"": false,
        ""LevelledMissionText"": """",
        ""LevelledButtonText"": """",
        ""MissionLevelledUp"": false,
        ""IsAppIntegrationEnabled"": false,
        ""AppMissionText"": """",
        ""AppMissionButtonText"": """"
    },
    {
        ""MissionId"": ""{ED8A5593-039B-490B-A525-893FAECEB95A}"",
        ""Title"": ""Video Hunt!"",
        ""Description"": ""Knowledge is fuel for a ninja and curiosity is the spark. Watch the video montage, then answer the questions to earn the Ninja Awareness Badge!"",
        ""LinkUrl"": ""http://www.toybrand.example/en-us/ninjago/quiz/wu-cru-mission-2"",
        ""ThumbnailImageUrl"": ""http://cache.toybrand.example/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%202/wucru_mission2_572x350.jpg?l.r2=-1262706579"",
        ""RewardTitle"": ""Ninja Awareness Badge"",
        ""RewardDownloadUrl"": """",
        ""RewardImageUrl"": ""http://cache.toybrand.example/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%202/mission2_lnj_ninjaawareness.png?l.r2=-1238053460"",
        ""RewardTeaserImageUrl"": ""http://cache.toybrand.example/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%202/mission2_lnj_ninjaawareness_tease.png?l.r2=-1844385093"",
        ""MissionCompleted"": false,
        ""IsMissionRevealed"": true,
        ""MissionTrackingName"": ""video_hunt"",
        ""IsLevellingEnabled"": false,
        ""LevelledMissionText"": """",
        ""LevelledButtonText"": """",
        ""MissionLevelledUp"": false,
        ""IsAppIntegrationEnabled"": false,
        ""AppMissionText"": """",
        ""AppMissionButtonText"": """"
    },
    {
        ""MissionId"": ""{D5CF288D-6B57-40B1-91BF-23F8AA8A6F83}"",
        ""Title"": ""CRU Build: Dojo of Awesome"",
        ""Description"": ""Ninjas must have room to sharpen their skills and train to battle evil. Get with friends and create a dojo even Wu could be proud of. "",
        ""LinkUrl"": ""http://www.toybrand.example/en-us/ninjago/galleries/mission-3-97efb4a89d874e0e9c3a5f52ef08ac88"",
        ""ThumbnailImageUrl"": ""http://cache.toybrand.example/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%203/wucru_mission3_572_350_v2.jpg?l.r2=272612689"",
        ""RewardTitle"": ""Dojo Master Badge"",
        ""RewardDownloadUrl"": """",
        ""RewardImageUrl"": ""http://cache.toybrand.example/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%203/mission3_lnj_dojomaster.png?l.r2=1604404745"",
        ""RewardTeaserImageUrl"": ""http://cache.toybrand.example/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%203/mission3_lnj_dojomaster_tease.png?l.r2=274590302"",
        ""MissionCompleted"": false,
        ""IsMissionRevealed"": true,
        ""MissionTrackingName"": ""cru_build_dojo_of_awesome"",
        ""IsLevellingEnabled"": false,
        ""LevelledMissionText"": """",
        ""LevelledButtonText"": """",
        ""MissionLevelledUp"": false,
        ""IsAppIntegrationEnabled"": false,
        ""AppMissionText"": """",
        ""AppMissionButtonText"": """"
    },
    {
        ""MissionId"": ""{53ECB1A2-36E8-4BC5-8E72-771D35551DA1}"",
        ""Title"": ""Wicked Wishes"",
        ""Description"": ""Nadakhan is a sneaky genie, a djinn, who is always giving people EXACTLY what they wish for!  In this mission, make your wishes, but take care! Choose the best wording of each wish, escape unharmed and you’ll earn the Careful Wishing Badge for your profile! Will you begin the next test, young ninja? Just click SIGN-IN and follow the steps.  Then look for the latest LEGO NINJAGO Mission. Wish carefully… When you complete it, make a note of Wu’s secret code… If you’re already a LEGO Club member, just go straight to the mission! When you’re done, return here to collect your reward."",
        ""LinkUrl"": ""http://www.toybrand.example/en-us/club/member/articles/details/ninjago-mission-jan-8ed6cfd0c1824017aeadb2598813987c"",
        ""ThumbnailImageUrl"": ""http://cache.toybrand.example/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%204/wucru_mission4_572x350_v2.jpg?l.r2=-154092842"",
        ""RewardTitle"": ""Careful Wishing Badge"",
        ""RewardDownloadUrl"": """",
        ""RewardImageUrl"": ""http://cache.toybrand.example/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%204/mission4_lnj_carefulwishing.png?l.r2=1548923401"",
        ""RewardTeaserImageUrl"": ""http://cache.toybrand.example/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%204/mission4_lnj_carefulwishing_tease.png?l.r2=-2134789889"",
        ""MissionCompleted"": false,
        ""IsMissionRevealed"": true,
        ""MissionTrackingName"": ""wicked_wishes"",
        ""IsLevellingEnabled"": false,
        ""LevelledMissionText"": """",
        ""LevelledButtonText"": """",
        ""MissionLevelledUp"": false,
        ""IsAppIntegrationEnabled"": false,
        ""AppMissionText"": """",
        ""AppMissionButtonText"": """"
    },
    {
        ""MissionId"": ""{81767DB1-3EFF-4F09-860F-69561B5E6FB5}"",
        ""Title"": ""Teapots, Teapots, Teapots!"",
        ""Description"": ""Whether it’s holding your favorite drink or a dangerous genie, everyone needs a teapot. Can you construct a vessel to trap Nadakhan?"",
        ""LinkUrl"": ""http://www.toybrand.example/en-us/ninjago/galleries/mission-5-45b6a42b7e0449149a53df4df8672636"",
        ""ThumbnailImageUrl"": ""http://cache.toybrand.example/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%205/wucru_mission5_572_350_v2.jpg?l.r2=-953289649"",
        ""RewardTitle"": ""Printable Wu Beard"",
        ""RewardDownloadUrl"": """",
        ""RewardImageUrl"": ""http://cache.toybrand.example/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/updated%20reward%20thumbs/lnj_reward_printable_wu_beard.jpg?l.r2=305822472"",
        ""RewardTeaserImageUrl"": ""http://cache.toybrand.example/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/updated%20reward%20thumbs/lnj_reward_printable_wu_beard_teaser.jpg?l.r2=33928787"",
        ""MissionCompleted"": false,
        ""IsMissionRevealed"": true,
        ""MissionTrackingName"": ""teapots_teapots_teapots"",
        ""IsLevellingEnabled"": false,
        ""LevelledMissionText"": """",
        ""LevelledButtonText"": """",
        ""MissionLevelledUp"": false,
        ""IsAppIntegrationEnabled"": false,
        ""AppMissionText"": """",
        ""AppMissionButtonText"": """"
    }
]";
		/// <summary>
		/// Object with a Message string, Success true and a single mission in Data marked
		/// MissionCompleted true, unlike every list entry, and with a non-empty RewardDownloadUrl.
		/// Its mission shape differs from the list entries. LevelledMissionText and
		/// LevelledButtonText are null instead of empty strings. MissionLevelledUp and the three
		/// app-integration fields are absent. A reader must therefore tolerate both missing members
		/// and nulls. Its MissionId matches none in GET_REQUEST_RESPONSE, and its texts are Danish,
		/// with an en dash in RewardTitle.
		/// </summary>
		public static readonly string POST_REQUEST_RESPONSE = @"{
    ""Message"": ""mission-completed"",
    ""Success"": true,
    ""Data"": {
        ""MissionId"": ""841e2c7c-a917-456e-97ce-d65a337a94cb"",
        ""Title"": ""Historieeksamen: Skybound"",
        ""Description"": ""For at besejre dine fjender skal du først forstå dem. Indsaml oplysninger om Nadakhan og hans luftpirater, og prøv derefter at gøre dig fortjent til en eksklusiv pakke med koncepttegninger af luftpiraterne!"",
        ""LinkUrl"": ""http://www.toybrand.example/da-dk/ninjago/quiz/mission-24-history-exam-skybound"",
        ""ThumbnailImageUrl"": ""http://cache.toybrand.example/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%2024/wucru_mission24_572x350.jpg?l.r2=1443132909"",
        ""RewardTitle"": ""Skybound – arkivpakke"",
        ""RewardDownloadUrl"": ""http://cache.toybrand.example/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%2024/lnj16_wc_reward_archive_s6.pdf?l.r2=-1819712533"",
        ""RewardImageUrl"": ""http://cache.toybrand.example/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%2024/lnj_reward_archive_s6_skybound.jpg?l.r2=1527665440"",
        ""RewardTeaserImageUrl"": ""http://cache.toybrand.example/r/www/r/ninjago/-/media/franchises/ninjago%202014/wucru/missions/mission%2024/lnj_reward_archive_s6_skybound_teaser.jpg?l.r2=1331206447"",
        ""MissionCompleted"": true,
        ""IsMissionRevealed"": true,
        ""MissionTrackingName"": ""history_exam_skybound"",
        ""IsLevellingEnabled"": false,
        ""LevelledMissionText"": null,
        ""LevelledButtonText"": null
    }
}";

		/// <summary>
		/// Cookie header text made of name=value pairs separated by semicolons, with no semicolon
		/// after the last pair. The verbatim string keeps its line breaks and trailing spaces, so
		/// splitting on semicolons alone leaves pairs starting with a newline or space. Trim each
		/// pair, then split at the first equals sign. X-Node-E appears twice with the same value:
		/// Dictionary.Add throws on the second, while indexer assignment keeps the last. Several
		/// values are percent-encoded and stay that way unless the reader decodes them.
		/// </summary>
		public static readonly string COOKIES = @"X-Node-E=LEW-E01; X-LB=NLALEL-A01-A02;
c_m=Typed%2FBookmarkedTyped%2FBookmarkedundefined; 
s_cc=true; s_v22_persist=Typed%2FBookmarked; 
s_v23_persist=n%2Fa; s_v24_persist=n%2Fa; 
s_v25_persist=Typed%2FBookmarked; 
s_fid=1A4F0AE31624AB2D-133C8670C1B33182; 
s_vi=%5BCS%5Dv1%7C2BBE7F35053114FE-40000104400308A8%5BCE%5D; 
s_sq=%5B%5BB%5D%5D; s_clientPerformance_persist=account2%3Ahomepage%3Asignin%7C60%2B; 
L.S.1=00000000-0000-0000-0000-000000000000; 
L.S=00000000-0000-0000-0000-000000000000; 
L.R=EU1; X-Node-E=LEW-E01";
	}
}
