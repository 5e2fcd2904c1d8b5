/*
 * Runs the messaging layer against the RabbitMQ server named by EventConfig: push to worker
 * queues, request and reply, publish to subscribers, the data sync built on top, and the whole
 * program started as a separate process. Each test uses fresh queue or exchange names from
 * NewName, so messages of one test or run never reach another. SyncItemHandler has the form
 * SyncService looks for. SyncService, started once through the lazy field, finds it by its
 * attribute and calls its static methods, which record each call in a shared queue the tests
 * search. Replies and deliveries arrive on other threads, so checks poll with TestFiles.WaitUntil.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using App.Sync;
using Kiss.Events;
using Kiss.Json;
using RabbitMQ.Client;
using RabbitMQ.Client.Events;
using Xunit;

public class SyncItem
{
    public string Name { get; set; }
}

/// <summary>
/// A caller's sync handler, found by SyncService through its attribute; it has no Delete method.
/// </summary>
[SyncDataHandler(ModelType = typeof(SyncItem))]
public class SyncItemHandler
{
    /// <summary>
    /// Shared by every test in the process and never cleared, so tests search it for the unique
    /// names they sent rather than counting entries.
    /// </summary>
    public static readonly ConcurrentQueue<string> Calls = new ConcurrentQueue<string>();

    /// <summary>
    /// Records the names of the batch in order, so one call with items a and b shows as Insert:a,b.
    /// </summary>
    public static void Insert(SyncItem[] items) { Calls.Enqueue("Insert:" + string.Join(",", items.Select(i => i.Name))); }

    public static void Update(SyncItem[] items) { Calls.Enqueue("Update:" + string.Join(",", items.Select(i => i.Name))); }
}

/// <summary>
/// The broker's patterns, data sync and the running service, against the local RabbitMQ.
/// </summary>
public class MessagingTests
{
    /// <summary>
    /// The broker address comes from the same configuration the library under test reads.
    /// </summary>
    private static readonly string Addr = EventConfig.Instance.Addr;

    /// <summary>
    /// SyncService starts once per process, on the first read of Value; each test that needs it
    /// reads Value, so the order the tests run in does not matter.
    /// </summary>
    private static readonly Lazy<bool> syncService = new Lazy<bool>(() =>
    {
        ServiceRegistrar.RegisterServices();
        new SyncService().Run();
        return true;
    });

    /// <summary>
    /// A random GUID makes each queue or exchange name unique to one test run.
    /// </summary>
    private static string NewName(string kind)
    {
        return "test_" + kind + "_" + Guid.NewGuid().ToString("N");
    }

    [Fact]
    public void PushReachesOneWorkerOnceAndAFailingMessageIsNotRedelivered()
    {
        string queue = NewName("push");
        var received = new ConcurrentQueue<string>();
        // The handler records every delivery, including the one it then fails on by throwing.
        TestFiles.Background(() => Broker.DoEvent(Addr, 2, queue, (Action<string>)(message =>
        {
            received.Enqueue(message);
            if (message == "fail")
                throw new InvalidOperationException(message);
        })));

        // The failing message goes first, so any redelivery would show up as a second fail among
        // the others.
        Assert.True(Broker.Push(Addr, "fail", 1000, queue));
        for (int i = 0; i < 10; i++)
            Assert.True(Broker.Push(Addr, "m" + i, 1000, queue));

        // Waits for all 11 messages, then a second more, so late duplicates or a redelivered fail
        // would also be counted.
        Assert.True(TestFiles.WaitUntil(() => received.Count >= 11));
        Thread.Sleep(1000);
        // Sorted, so the order across workers does not matter, but each message must appear
        // exactly once.
        Assert.Equal(new[] { "fail" }.Concat(Enumerable.Range(0, 10).Select(i => "m" + i)).OrderBy(m => m), received.OrderBy(m => m));
    }

    [Fact]
    public void RequestGetsTheAnswerEmptyOnFailureAndNullWithoutResponder()
    {
        string queue = NewName("rpc");
        // The responder upper-cases each message, returns null for none and throws for fail.
        TestFiles.Background(() => Broker.DoResponse(Addr, 1, queue, message =>
        {
            if (message == "fail")
                throw new InvalidOperationException(message);
            return message == "none" ? null : message.ToUpper();
        }));

        // Requests sent before the responder declared its queue are lost, so ask until it answers.
        Assert.True(TestFiles.WaitUntil(() => Broker.Request(Addr, "ping", queue, 500) == "PING"));
        // A handler that throws and one that returns null both give the caller an empty string,
        // unlike the null of no answer at all.
        Assert.Equal("", Broker.Request(Addr, "fail", queue, 5000));
        Assert.Equal("", Broker.Request(Addr, "none", queue, 5000));
        // A message without a reply-to address is acked unanswered, and the one worker goes on.
        Assert.True(Broker.Push(Addr, "ping", 1000, queue));
        Assert.Equal("PONG", Broker.Request(Addr, "pong", queue, 5000));
        // A queue nobody consumes gets no reply, so Request returns null after its 500 ms wait.
        Assert.Null(Broker.Request(Addr, "ping", NewName("nobody"), 500));
    }

    [Fact]
    public void RequestIgnoresAReplyWithAnotherCorrelationId()
    {
        string queue = NewName("rpc");
        // A raw client acts as responder here, so the reply can carry a correlation id that
        // Broker.Request did not send.
        var factory = new ConnectionFactory { Endpoint = new AmqpTcpEndpoint(new Uri(Addr)) };
        using (var connection = factory.CreateConnection())
        using (var channel = connection.CreateModel())
        {
            // Not durable, not exclusive and deleted once its last consumer goes, so nothing
            // remains after the test.
            channel.QueueDeclare(queue, false, false, true, null);
            var consumer = new EventingBasicConsumer(channel);
            consumer.Received += (sender, ea) =>
            {
                var props = channel.CreateBasicProperties();
                props.CorrelationId = "another";
                // The reply goes to the caller's reply-to queue through the default exchange, with
                // a body that Request must not return.
                channel.BasicPublish("", ea.BasicProperties.ReplyTo, props, Encoding.UTF8.GetBytes("reply"));
            };
            channel.BasicConsume(queue, true, consumer);

            var watch = Stopwatch.StartNew();
            Assert.Null(Broker.Request(Addr, "ping", queue, 5000));
            // Request returns null well inside its 5000 ms limit, so the mismatched reply ends the
            // wait without its body being returned.
            Assert.True(watch.ElapsedMilliseconds < 4000);
        }
    }

    [Fact]
    public void PublishReachesEverySubscriber()
    {
        string exchange = NewName("pub");
        var first = new ConcurrentQueue<string>();
        var second = new ConcurrentQueue<string>();
        // Two subscribers on the same exchange; the check below needs both to get the same
        // message.
        TestFiles.Background(() => Broker.Subscribe(Addr, exchange, first.Enqueue));
        TestFiles.Background(() => Broker.Subscribe(Addr, exchange, second.Enqueue));

        // A subscriber gets only what is published after it has bound its queue.
        Assert.True(TestFiles.WaitUntil(() =>
        {
            Assert.True(Broker.Publish(Addr, "hello", exchange, 1000));
            // Gives the deliveries time to arrive before both queues are checked; each retry
            // publishes again.
            Thread.Sleep(200);
            return first.Contains("hello") && second.Contains("hello");
        }));
    }

    [Fact]
    public void SendReachesTheHandlerAsPushAndAsRequest()
    {
        // Reading Value starts SyncService if no earlier test has.
        Assert.True(syncService.Value);
        string a = Guid.NewGuid().ToString("N"), b = Guid.NewGuid().ToString("N");

        // Two items sent in one Insert reach the handler as one call, in list order.
        SyncDataBroker.Send(SyncDataBroker.ActionType.Insert, new List<SyncItem> { new SyncItem { Name = a }, new SyncItem { Name = b } });
        Assert.True(TestFiles.WaitUntil(() => SyncItemHandler.Calls.Contains("Insert:" + a + "," + b)));

        // A request returns once SyncService has answered, so the handler has run by then.
        for (int i = 0; i < 50 && !SyncItemHandler.Calls.Contains("Update:" + a); i++)
            SyncDataBroker.Send(SyncDataBroker.ActionType.Update, new SyncItem { Name = a }, false);
        Assert.Contains("Update:" + a, SyncItemHandler.Calls);
    }

    [Fact]
    public void SyncServiceReadsTheFramingAndAnswers()
    {
        Assert.True(syncService.Value);
        var js = new JavaScriptSerializer();
        // Builds a message as SyncService reads it: a leading 0, the header length as eight
        // digits, the JSON header naming the type and action, then the items as a JSON array. A
        // 60-character header gives "0" + "00000060" + header + the array.
        Func<SyncDataBroker.ActionType, string, string> frame = (action, name) =>
        {
            string header = js.Serialize(new SyncDataBroker.SyncData { TypeName = typeof(SyncItem).FullName, Action = action });
            return "0" + header.Length.ToString("00000000") + header + js.Serialize(new[] { new SyncItem { Name = name } });
        };
        string c = Guid.NewGuid().ToString("N");

        // Retried until SyncService answers True, since requests sent before its queue exists get
        // no answer.
        Assert.True(TestFiles.WaitUntil(() => Broker.Request(Addr, frame(SyncDataBroker.ActionType.Update, c), "datasync_rpc_queue", 2000) == "True"));
        Assert.Contains("Update:" + c, SyncItemHandler.Calls);
        // No Delete method: logged, and still answered as handled.
        Assert.Equal("True", Broker.Request(Addr, frame(SyncDataBroker.ActionType.Delete, c), "datasync_rpc_queue", 5000));
        // An empty message cannot be read as a frame and is answered False.
        Assert.Equal("False", Broker.Request(Addr, "", "datasync_rpc_queue", 5000));
        // The header claims 99 characters but only {} follows, and this too is answered False.
        Assert.Equal("False", Broker.Request(Addr, "0" + "00000099" + "{}", "datasync_rpc_queue", 5000));
        // The Delete frame was answered, but no Delete call reached the handler.
        Assert.DoesNotContain(SyncItemHandler.Calls, call => call.StartsWith("Delete"));
    }

    [Fact]
    public void RunningServiceConvertsAPushedCommandAndGoesOnAfterABadMessage()
    {
        string dir = TestFiles.TempDir();
        string source = TestFiles.Image("jpg", System.Drawing.Imaging.ImageFormat.Jpeg, 40, 30);
        // A six-digit random id, so output folders from earlier runs do not match.
        string id = new Random().Next(100000, 999999).ToString();
        var output = new StringBuilder();
        // The program runs from a folder of its own, without the tests' sync handler beside it.
        string program = Directory.CreateDirectory(Path.Combine(dir, "program")).FullName;
        // Files are copied flat: GetFiles lists only the top level, so subfolders of the output
        // folder are not copied.
        foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory).Where(f => !Path.GetFileName(f).StartsWith("Tests.")))
            File.Copy(file, Path.Combine(program, Path.GetFileName(file)));
        // The program runs under mono with the temporary folder as its working directory, and the
        // output checked below is found under that folder.
        var info = new ProcessStartInfo("mono", "\"" + Path.Combine(program, "App.exe") + "\"")
        {
            WorkingDirectory = dir,
            UseShellExecute = false,
            RedirectStandardOutput = true,
        };
        using (var process = Process.Start(info))
        {
            // Lines arrive on another thread, so the appends and the later read take the same
            // lock.
            process.OutputDataReceived += (sender, e) => { lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            try
            {
                // A message that is not JSON goes first; the program must log it and still handle
                // the next one.
                Assert.True(Broker.Push(Addr, "not json"));
                // The id is written as a JSON number and public as false; the path points at the
                // JPEG made above.
                Assert.True(Broker.Push(Addr, "{\"command\":\"convert\",\"path\":\"" + source + "\",\"id\":" + id + ",\"public\":false}"));

                // The output is nested as output/files/id/id, with the archive named by the id.
                string archive = Path.Combine(dir, "output/files", id, id, id + ".zip");
                // The archive is read only after the done file appears beside it.
                Assert.True(TestFiles.WaitUntil(() => File.Exists(Path.Combine(dir, "output/files", id, id, "done"))));
                // The single image comes out as 1.jpg inside the archive.
                Assert.Equal(new[] { "1.jpg" }, TestFiles.ZipEntries(archive).Keys);
                // The process is still running after the bad message.
                Assert.False(process.HasExited);
                string log;
                lock (output) log = output.ToString();
                // The bad message was logged as an error by the command listener.
                Assert.True(log.Contains("ERROR [CommandListener]"));
                // The program has no sync handler, so SyncService says so and starts nothing.
                Assert.True(log.Contains(Resources.Strings.GetString0()));
            }
            finally
            {
                // The program is killed whether or not the assertions pass.
                process.Kill();
            }
        }
    }

    [Fact]
    public void WorkingSetTrimmerStopEndsItsThread()
    {
        // The trimmer's private thread field is read by reflection, so the test can watch that
        // exact thread end.
        var trimmer = new WorkingSetTrimmer(50);
        var thread = (Thread)typeof(WorkingSetTrimmer).GetField("thread", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(trimmer);
        trimmer.Start();
        Assert.True(thread.IsAlive);

        trimmer.Stop();

        // Join returns true only if the thread ended within five seconds of Stop.
        Assert.True(thread.Join(5000));
    }
}
