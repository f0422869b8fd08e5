/// <summary>
/// Three results, numbered in order: Running is 0, Finished 1 and Interrupted 2.
/// </summary>
internal enum ActorResult
{
	Running, Finished, Interrupted,
}
