// Stand-in for the phone's Xamarin.Forms platform (what Forms.Init sets up on Android): platform services,
// system resources, and the UI thread as a SynchronizationContext that the host runs until the app is idle.
using System.Collections.Concurrent;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Valbeno.FormsHost;

/// <summary>The app's UI thread: posted work waits here until the host runs the loop.</summary>
public class UiContext : SynchronizationContext
{
    readonly BlockingCollection<(SendOrPostCallback Callback, object State)> queue = new();
    int operations;

    public override void Post(SendOrPostCallback d, object state) => queue.Add((d, state));

    public override void Send(SendOrPostCallback d, object state) => d(state);

    public override SynchronizationContext CreateCopy() => this;

    // async void handlers of the app count themselves here.
    public override void OperationStarted() => Interlocked.Increment(ref operations);

    public override void OperationCompleted()
    {
        Interlocked.Decrement(ref operations);
        queue.Add((_ => { }, null));
    }

    /// <summary>
    /// Runs posted work until no async handler is pending; false when the wait timed out. While the app awaits,
    /// idle brings the screen up to date (as a renderer would) and answers whether it changed.
    /// </summary>
    public bool RunUntilIdle(TimeSpan timeout, Func<bool> idle)
    {
        var deadline = DateTime.UtcNow + timeout;
        while (true)
        {
            while (queue.TryTake(out var item))
                item.Callback(item.State);
            if (Volatile.Read(ref operations) <= 0)
                return true;
            if (idle())
                continue;
            var left = deadline - DateTime.UtcNow;
            if (left <= TimeSpan.Zero || !queue.TryTake(out var next, left))
                return false;
            next.Callback(next.State);
        }
    }
}

class HostPlatformServices : IPlatformServices
{
    readonly UiContext context;

    public HostPlatformServices(UiContext context) => this.context = context;

    public bool IsInvokeRequired => SynchronizationContext.Current != context;
    public OSAppTheme RequestedTheme => OSAppTheme.Light;
    public string RuntimePlatform => Device.Android;

    public void BeginInvokeOnMainThread(Action action) => context.Post(_ => action(), null);

    public void StartTimer(TimeSpan interval, Func<bool> callback)
    {
        Timer timer = null;
        timer = new Timer(_ => context.Post(__ =>
        {
            if (!callback())
                timer.Dispose();
        }, null), null, interval, interval);
    }

    public Ticker CreateTicker() => new HostTicker();

    public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

    public string GetHash(string input) => GetMD5Hash(input);

    public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

    public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
    {
        NamedSize.Micro => 10,
        NamedSize.Small or NamedSize.Caption => 12,
        NamedSize.Medium or NamedSize.Subtitle => 16,
        NamedSize.Large => 20,
        NamedSize.Title => 22,
        NamedSize.Header => 24,
        _ => 14
    };

    public Color GetNamedColor(string name) => Color.Default;

    public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);

    public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

    public void OpenUriAction(Uri uri) => Console.WriteLine($"(open {uri})");

    public void QuitApplication() { }

    public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 20));
}

class HostTicker : Ticker
{
    protected override void EnableTimer() { }
    protected override void DisableTimer() { }
}

class HostSystemResources : ISystemResourcesProvider
{
    public IResourceDictionary GetSystemResources() => new ResourceDictionary();
}

class HostDeviceInfo : DeviceInfo
{
    public override Size PixelScreenSize => new Size(1080, 1920);
    public override Size ScaledScreenSize => new Size(360, 640);
    public override double ScalingFactor => 3;
}
