/*
 * Stand-in for the Unity Test Tools' TestResultState enum (namespace UnityTest). The scripts name the type
 * (ITestResult.ResultState) and use none of its members, so it declares none.
 */
namespace UnityTest
{
	public enum TestResultState
	{
	}
}
