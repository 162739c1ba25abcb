/*
 * Runs a derived job's periodic work on only one instance at a time: the one holding the shared
 * lock named by LockName. ExecuteAsync keeps trying for the lock, and an instance that misses it
 * waits TryExecuteCycleTimeout and tries again. The instance that gets the lock stays in
 * WorkCycleAsync and calls ExecutePeriodicWorkAsync on every runPeriod tick until stopping is
 * requested. It releases the lock only when that cycle ends.
 */
using JetBrains.Annotations;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using RedLockNet;

namespace Norrador.Core.Hosting.Services;

/// <summary>
/// Фоновая распределенная задача (поддерживается работу в нескольких экземплярах) с периодическим запуском
/// </summary>
[UsedImplicitly]
public abstract class DistributedPeriodicBackgroundRoutine : BackgroundService
{
    private readonly IDistributedLockFactory _distributedLockFactory;
    private readonly ILogger<DistributedPeriodicBackgroundRoutine> _logger;
    private readonly TimeSpan _runPeriod;

    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="distributedLockFactory">Фабрика распределенных блокировок</param>
    /// <param name="logger">Логгер</param>
    /// <param name="runPeriod">Промежуток запуска задачи</param>
    protected DistributedPeriodicBackgroundRoutine(
        IDistributedLockFactory distributedLockFactory,
        ILogger<DistributedPeriodicBackgroundRoutine> logger,
        TimeSpan runPeriod)
    {
        _distributedLockFactory = distributedLockFactory;
        _logger = logger;
        _runPeriod = runPeriod;
    }

    /// <summary>
    /// Имя распределённой блокировки задачи
    /// </summary>
    protected abstract string LockName { get; }

    /// <summary>
    /// Отображаемое имя задачи
    /// </summary>
    protected abstract string TaskDisplayName { get; }

    /// <summary>
    /// Период выполнения попытки выполнения задачи
    /// </summary>
    protected virtual TimeSpan TryExecuteCycleTimeout => TimeSpan.FromMinutes(1);

    /// <summary>
    /// Период блокировки задачи
    /// </summary>
    protected virtual TimeSpan LockPeriod => TimeSpan.FromMinutes(5);

    /// <inheritdoc />
    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        while (stoppingToken.IsCancellationRequested is false)
        {
            // After a missed lock the loop waits TryExecuteCycleTimeout, one minute by default; on
            // stop, Task.Delay throws OperationCanceledException, which ends ExecuteAsync.
            if (await TryRunMainCycleAsync(stoppingToken) is false)
                await Task.Delay(TryExecuteCycleTimeout, stoppingToken);
        }
    }

    /// <summary>
    /// Пытается запустить основной рабочий цикл задачи при условии получения распределённой блокировки
    /// </summary>
    private async ValueTask<bool> TryRunMainCycleAsync(CancellationToken cancellationToken)
    {
        // LockPeriod, five minutes by default, is the expiry given to the factory; await using
        // disposes the lock, releasing it, when this method returns or throws.
        await using var redLock = await _distributedLockFactory.CreateLockAsync(LockName, LockPeriod);
        if (redLock.IsAcquired is false)
        {
            _logger.LogInformation(
                "Не удалось получить блокировку для выполнения задачи {DisplayName} (LockId = {LockId}, Resource = {Resource}, Status = {Status})",
                TaskDisplayName,
                redLock.LockId,
                redLock.Resource,
                redLock.Status.ToString());

            return false;
        }

        _logger.LogInformation(
            "Удалось получить блокировку для выполнения задачи {DisplayName} (LockId = {LockId}, Resource = {Resource}, Status = {Status})",
            TaskDisplayName,
            redLock.LockId,
            redLock.Resource,
            redLock.Status.ToString());

        _logger.LogInformation("Задача {DisplayName} запущена", TaskDisplayName);

        // The lock is held for the whole work cycle, which ends only on cancellation or on an
        // exception from the work; such an exception propagates out of ExecuteAsync.
        await WorkCycleAsync(cancellationToken);

        return true;
    }

    /// <summary>
    /// Выполняет задачу
    /// </summary>
    /// <param name="cancellationToken">Токен отмены</param>
    private async Task WorkCycleAsync(CancellationToken cancellationToken)
    {
        // The first run comes one full period after the lock is taken, so with a ten-minute
        // runPeriod the work starts ten minutes in; a zero or negative period makes this
        // constructor throw.
        using var timer = new PeriodicTimer(_runPeriod);

        // Cancellation usually surfaces as OperationCanceledException from WaitForNextTickAsync
        // rather than as a false result.
        while (cancellationToken.IsCancellationRequested is false
               && await timer.WaitForNextTickAsync(cancellationToken))
        {
            await ExecutePeriodicWorkAsync(cancellationToken);
        }
    }

    /// <summary>
    /// Выполняет периодическую часть работы
    /// </summary>
    /// <param name="cancellationToken">Токен отмены</param>
    protected abstract ValueTask ExecutePeriodicWorkAsync(CancellationToken cancellationToken);
}
