using System.Runtime.CompilerServices;
// The tests check the queues' rules on MetricsFileQueue and MetricsMemoryQueue, which are internal.
[assembly: InternalsVisibleTo("Tests")]
