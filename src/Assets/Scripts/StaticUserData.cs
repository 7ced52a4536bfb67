public static class StaticUserData {

	// this run
	public static int score;
	// all runs
	public static int total_score;
}
