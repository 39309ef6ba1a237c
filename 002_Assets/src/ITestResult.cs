/*
 * Read-only result of one test: state, message, names, id, success, duration and stack trace.
 */
using UnityTest;

public interface ITestResult
{
    TestResultState ResultState { get; }
    string Message { get; }
    bool Executed { get; }
    string Name { get; }
    string FullName { get; }
    string Id { get; }
    bool IsSuccess { get; }
    double Duration { get; }
    string StackTrace { get; }
}
