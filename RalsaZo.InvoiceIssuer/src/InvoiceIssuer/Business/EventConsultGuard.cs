/*
 * Tracks, for each string key, a queue of timestamps within a one-hour window, with limits that
 * can be set through environment variables. Timestamps come from the injected function, or from
 * Stopwatch.GetTimestamp by default, and are compared in Stopwatch ticks, so an injected clock
 * must use the same unit. TrackedKeys takes the sync lock, then sweeps out expired timestamps and
 * empty keys before counting. Each sweep sets nextSweep one minute ahead.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace RalsaZo.InvoiceIssuer.Business
{
    internal sealed class EventConsultGuard
    {
        /// <summary>
        /// Variável de ambiente para ajustar o teto por chave em produção sem redeploy.
        /// Só aceita inteiro positivo; qualquer outro valor cai no default.
        /// </summary>
        public const string MaxPerKeyVariable = "EVENT_CONSULT_MAX_PER_KEY_PER_HOUR";

        /// <summary>
        /// Sobrescreve o limite de chaves em memória.
        /// </summary>
        public const string MaxTrackedKeysVariable = "EVENT_CONSULT_MAX_TRACKED_KEYS";

        internal static readonly TimeSpan Window = TimeSpan.FromHours(1);

        internal static readonly TimeSpan Pause = TimeSpan.FromMinutes(60);

        internal static readonly TimeSpan SweepInterval = TimeSpan.FromMinutes(1);

        private const int DefaultMaxPerKey = 3;

        private const int DefaultMaxTrackedKeys = 10_000;

        private readonly Func<long> timestamp;
        private readonly object sync = new object();
        /// <summary>
        /// Ordinal comparison, so keys differing only by case are distinct. ExpireOld relies on
        /// each queue being in ascending timestamp order.
        /// </summary>
        private readonly Dictionary<string, Queue<long>> consultsByKey = new Dictionary<string, Queue<long>>(StringComparer.Ordinal);
        private long pausedUntil = long.MinValue;
        private long nextSweep = long.MinValue;

        public EventConsultGuard(Func<long> timestamp)
        {
            this.timestamp = timestamp ?? (() => Stopwatch.GetTimestamp());
        }

        /// <summary>
        /// Teto por chave e janela.
        /// </summary>
        public static int MaxPerKeyPerHour
        {
            get
            {
                // Read on every access, so a changed variable takes effect at once. "0", negative
                // numbers or non-numbers give 3.
                return int.TryParse(Environment.GetEnvironmentVariable(MaxPerKeyVariable), out var value)
                    && value > 0
                    ? value
                    : DefaultMaxPerKey;
            }
        }

        public static int MaxTrackedKeys
        {
            get
            {
                // Read on every access. A value that is not a positive integer gives 10,000.
                return int.TryParse(Environment.GetEnvironmentVariable(MaxTrackedKeysVariable), out var value)
                    && value > 0
                    ? value
                    : DefaultMaxTrackedKeys;
            }
        }

        internal int TrackedKeys
        {
            get
            {
                lock (sync)
                {
                    Sweep(timestamp());
                    return consultsByKey.Count;
                }
            }
        }

        internal int Sweeps { get; private set; }

        /// <summary>
        /// Drops timestamps from the front of the queue whose age is at least Window, and stops at
        /// the first newer one. A timestamp exactly one hour old counts as expired.
        /// </summary>
        private static void ExpireOld(Queue<long> consults, long now)
        {
            var expired = now - Ticks(Window);
            while (consults.Count > 0 && consults.Peek() <= expired)
            {
                consults.Dequeue();
            }
        }

        private void Sweep(long now)
        {
            Sweeps++;
            nextSweep = now + Ticks(SweepInterval);
            // Iterates over a copied key list because removing entries while enumerating a
            // dictionary's Keys throws.
            foreach (var key in consultsByKey.Keys.ToList())
            {
                var consults = consultsByKey[key];
                ExpireOld(consults, now);
                if (consults.Count == 0)
                {
                    consultsByKey.Remove(key);
                }
            }
        }

        /// <summary>
        /// Converte uma duração em ticks de <c>Stopwatch</c>.
        /// </summary>
        private static long Ticks(TimeSpan span)
        {
            // Example: with a frequency of 10,000,000 per second, Window is 36,000,000,000 ticks
            // and SweepInterval is 600,000,000 ticks.
            return (long)(span.TotalSeconds * Stopwatch.Frequency);
        }
    }
}
