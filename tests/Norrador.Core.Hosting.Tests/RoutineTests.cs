/*
 * Runs a distributed periodic routine against a fake lock factory. While locks are refused, the
 * routine keeps asking for a lock each cycle and never runs its work. Once locks are granted, the
 * work runs, and on stop the last lock has been disposed. The fake records each lock request so
 * the test can check the resource name used.
 */
using Microsoft.Extensions.Logging.Abstractions;
using Norrador.Core.Hosting.Services;
using RedLockNet;

namespace Norrador.Core.Hosting.Tests;

public class RoutineTests
{
    [Fact]
    public async Task Work_runs_each_period_only_while_the_lock_is_held_and_a_missed_lock_is_tried_again()
    {
        var factory = new LockFactory();
        var routine = new CountingRoutine(factory);

        await routine.StartAsync(CancellationToken.None);
        // While locks are refused, the routine keeps asking each cycle. At least three requests
        // must be seen with no work done.
        await WaitUntilAsync(() => factory.Requests >= 3);
        Assert.Equal(0, routine.Runs);

        // Only locks created after this point are acquired.
        factory.Granted = true;
        await WaitUntilAsync(() => routine.Runs >= 2);
        await routine.StopAsync(CancellationToken.None);

        // Every lock request used the LockName value as the resource.
        Assert.Equal(["job"], factory.Resources.Distinct());
        // The last lock the routine took has been disposed by the time StopAsync returns.
        Assert.True(factory.LastLock!.Released);
    }

    /// <summary>
    /// Polls every 10 ms, up to 500 times (about 5 seconds), then asserts. A condition that never
    /// holds fails the test.
    /// </summary>
    private static async Task WaitUntilAsync(Func<bool> condition)
    {
        for (var i = 0; i < 500 && !condition(); i++)
            await Task.Delay(10);
        Assert.True(condition());
    }

    private sealed class CountingRoutine(IDistributedLockFactory factory)
        : DistributedPeriodicBackgroundRoutine(factory, NullLogger<DistributedPeriodicBackgroundRoutine>.Instance, TimeSpan.FromMilliseconds(20))
    {
        /// <summary>
        /// Volatile so that the polling test thread sees the increments made on the routine's
        /// thread.
        /// </summary>
        public volatile int Runs;

        protected override string LockName => "job";
        protected override string TaskDisplayName => "Тестовая задача";
        protected override TimeSpan TryExecuteCycleTimeout => TimeSpan.FromMilliseconds(20);

        protected override ValueTask ExecutePeriodicWorkAsync(CancellationToken cancellationToken)
        {
            Runs++;
            return ValueTask.CompletedTask;
        }
    }

    /// <summary>
    /// A lock factory double that grants or refuses every lock as the test says.
    /// </summary>
    private sealed class LockFactory : IDistributedLockFactory
    {
        /// <summary>
        /// Read at each lock request, so flipping it changes only the locks created afterwards.
        /// </summary>
        public volatile bool Granted;
        public volatile int Requests;
        /// <summary>
        /// Lock requests can run off the test thread, so additions are guarded by a lock on the
        /// list itself.
        /// </summary>
        public readonly List<string> Resources = [];
        public Lock? LastLock;

        public Task<IRedLock> CreateLockAsync(string resource, TimeSpan expiryTime)
        {
            lock (Resources)
                Resources.Add(resource);
            Requests++;
            // The granted state is fixed when the lock is created and does not follow later
            // changes to Granted.
            LastLock = new Lock(resource, Granted);
            return Task.FromResult<IRedLock>(LastLock);
        }

        /// <summary>
        /// Only the two-argument CreateLockAsync is supported. A call to any other overload fails
        /// the test with NotSupportedException.
        /// </summary>
        public IRedLock CreateLock(string resource, TimeSpan expiryTime) => throw new NotSupportedException();
        public IRedLock CreateLock(string resource, TimeSpan expiryTime, TimeSpan waitTime, TimeSpan retryTime, CancellationToken? cancellationToken = null) => throw new NotSupportedException();
        public Task<IRedLock> CreateLockAsync(string resource, TimeSpan expiryTime, TimeSpan waitTime, TimeSpan retryTime, CancellationToken? cancellationToken = null) => throw new NotSupportedException();
    }

    private sealed class Lock(string resource, bool acquired) : IRedLock
    {
        public bool Released;
        public string Resource => resource;
        public string LockId => "lock";
        public bool IsAcquired => acquired;
        /// <summary>
        /// A refused lock reports Conflicted, matching IsAcquired false.
        /// </summary>
        public RedLockStatus Status => acquired ? RedLockStatus.Acquired : RedLockStatus.Conflicted;
        public RedLockInstanceSummary InstanceSummary => default;
        public int ExtendCount => 0;
        /// <summary>
        /// Both Dispose and DisposeAsync set Released, so either disposal path satisfies the test.
        /// </summary>
        public void Dispose() => Released = true;
        public ValueTask DisposeAsync()
        {
            Released = true;
            return ValueTask.CompletedTask;
        }
    }
}
