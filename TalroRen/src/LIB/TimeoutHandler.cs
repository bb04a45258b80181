/*
 * A message handler that limits each send to the request's own timeout from GetTimeout, or to
 * DefaultTimeout if the request has none. It links a cancellation source to the caller's token and
 * cancels that source when the timeout runs out. A cancellation the caller did not ask for comes
 * back as a TimeoutException.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Threading;

using Xamarin.Forms;

using System.Net.Http.Headers;

namespace TalroRen.LIB
{
    public class TimeoutHandler : DelegatingHandler
    {
        public TimeSpan DefaultTimeout { get; set; } = TimeSpan.FromSeconds(100);

        protected async override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            using (var cts = GetCancellationTokenSource(request, cancellationToken))
            {
                try
                {
                    // With no source (an infinite timeout), the caller's token is passed through
                    // unchanged.
                    return await base.SendAsync(request, cts?.Token ?? cancellationToken);
                }
                catch (OperationCanceledException)
                    when (!cancellationToken.IsCancellationRequested)
                {
                    // The caller's token is not cancelled here, so the cancellation is treated as
                    // this handler's timeout.
                    throw new TimeoutException();
                }
            }
        }

        private CancellationTokenSource GetCancellationTokenSource(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var timeout = request.GetTimeout() ?? DefaultTimeout;

            if (timeout == Timeout.InfiniteTimeSpan)
            {
                // επιστροφή null για να μη δημιουργηθεί CancellationTokenSource
                return null;
            }

            var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            cts.CancelAfter(timeout);
            return cts;
        }
    }
}
