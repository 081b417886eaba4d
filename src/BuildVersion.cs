using UnityEngine;

//This class just holds the version string of the build.
//Every build that goes out needs to have its build version incremented

public static class BuildVersion {

	//This is the development version.
	//This is used while new features are being added to the game.
	//We change this number EVERY time new code is pushed to the repo.
	//(Bug Fixes, Features)
	public static string devVersion = "0.0.14";

	//This is the release version of the build.
	//This is used to keep track of what has been released to the public.
	//We change this number EVERY time a new release goes out.
	public static string releaseVersion = "1.0.0";
}
