/*
 * Wraps the RabbitMQ client in three messaging patterns: a durable work queue (Push and DoEvent),
 * request and reply over a queue (Request and DoResponse), and fanout broadcast (Publish and
 * Subscribe). Each sending call opens its own connection and channel for a single message and
 * disposes both before returning. Errors are logged and turned into false or null instead of being
 * thrown. The consumer methods block their caller forever and reconnect after failures. A sender
 * and its receiver meet only through the shared queue or exchange name, which defaults to
 * "push_queue", "rpc_queue" or "pub_queue".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Kiss.Utils;
using RabbitMQ.Client;
using RabbitMQ.Client.Events;

namespace Kiss.Events
{
    /// <summary>
    /// Handler used by DoResponse: it gets the request text and returns the reply text, and
    /// DoResponse sends a null result as an empty reply.
    /// </summary>
    public delegate string ResponseAction(string msg);
    public class Broker
    {
        /// <summary>
        /// Uses the same default queue name as the single-address DoEvent overload, so the two
        /// match without extra setup.
        /// </summary>
        public static bool Push(string addr, string message)
        {
            return Broker.Push(addr, message, 1000);
        }

        public static bool Push(string addr, string message, int timeout)
        {
            return Broker.Push(addr, message, timeout, "push_queue");
        }

        /// <summary>
        /// Returns false after logging if any step throws, such as a malformed address or a refused
        /// connection, and true once the publish call returns.
        /// </summary>
        public static bool Push(string addr, string message, int timeout, string queueName)
        {
            try
            {
                var factory = new ConnectionFactory();
                factory.Endpoint = new AmqpTcpEndpoint(new Uri(addr));
                using (var connection = factory.CreateConnection())
                using (var channel = connection.CreateModel())
                {
                    // The queue is durable, not exclusive and not auto-deleted, with the same
                    // arguments DoEvent uses, so either side can declare it first.
                    channel.QueueDeclare(queueName, true, false, false, null);
                    var body = Encoding.UTF8.GetBytes(message);
                    var properties = channel.CreateBasicProperties();
                    // Delivery mode 2 marks the message persistent, so together with the durable
                    // queue it can survive a broker restart.
                    properties.DeliveryMode = 2;
                    // An empty exchange name means the default exchange, which routes the message
                    // to the queue named by the routing key.
                    channel.BasicPublish("", queueName, properties, body);
                }
            }
            catch (Exception exp)
            {
                LogManager.GetLogger<Broker>().Error(ExceptionUtil.WriteException(exp));
                return false;
            }
            return true;
        }

        public static void DoEvent(string addr, int max_concurrent, Action<string> action)
        {
            Broker.DoEvent(addr, max_concurrent, "push_queue", action);
        }

        public static void DoEvent(string addr, int max_concurrent, string queueName, Action<byte[]> action)
        {
        }

        /// <summary>
        /// Never returns. A max_concurrent of zero or below is raised to one, so at least one
        /// worker always runs.
        /// </summary>
        public static void DoEvent(string addr, int max_concurrent, string queueName, Action<string> action)
        {
            max_concurrent = Math.Max(max_concurrent, 1);
            // Shared by every worker lambda below and reset before each new batch. It counts
            // workers whose connection has ended with an exception.
            int failed_count = 0;
            while (true)
            {
                LogManager.GetLogger<Broker>().Debug("DoEvent开始启动{0}个工作线程。。。", max_concurrent);
                for (int i = 0; i < max_concurrent; i++)
                {
                    // Each worker opens its own connection and channel and never shares them with
                    // another thread.
                    ThreadPool.QueueUserWorkItem(o =>
                    {
                        var factory = new ConnectionFactory();
                        factory.Endpoint = new AmqpTcpEndpoint(new Uri(addr));
                        try
                        {
                            using (var connection = factory.CreateConnection())
                            using (var channel = connection.CreateModel())
                            {
                                channel.QueueDeclare(queueName, true, false, false, null);
                                // A prefetch of one lets the broker give each worker only one
                                // unacknowledged message at a time, which spreads messages across
                                // the workers.
                                channel.BasicQos(0, 1, false);
                                var consumer = new QueueingBasicConsumer(channel);
                                // Automatic acknowledgement is off, so a message stays
                                // unacknowledged until the finally block below.
                                channel.BasicConsume(queueName, false, consumer);
                                while (true)
                                {
                                    // Blocks until the next delivery arrives.
                                    var ea = consumer.Queue.Dequeue();
                                    var body = ea.Body;
                                    var msg = Encoding.UTF8.GetString(body);
                                    try
                                    {
                                        action(msg);
                                    }
                                    catch (Exception exp)
                                    {
                                        LogManager.GetLogger<Broker>().Error(ExceptionUtil.WriteException(exp));
                                    }
                                    finally
                                    {
                                        // Acknowledging in finally removes the message even when
                                        // the action throws, so a failing message is logged once
                                        // and not redelivered.
                                        channel.BasicAck(ea.DeliveryTag, false);
                                    }
                                }
                            }
                        }
                        catch (Exception exp)
                        {
                            LogManager.GetLogger<Broker>().Error(ExceptionUtil.WriteException(exp));
                            // Only a connection, channel or dequeue failure ends the worker and is
                            // counted here. Handler errors are caught inside the loop.
                            Interlocked.Increment(ref failed_count);
                        }
                    });
                }
                LogManager.GetLogger<Broker>().Debug("DoEvent工作线程启动成功。");
                // Polls every 100 ms until every worker has failed. With 3 workers, the batch
                // keeps running while 1 or 2 have died and restarts 10 seconds after the third
                // dies.
                do
                {
                    Thread.Sleep(100);
                } while (failed_count < max_concurrent);
                failed_count = 0;
                LogManager.GetLogger<Broker>().Debug("DoEvent等待重新连接。。。");
                Thread.Sleep(10000);
            }
        }

        public static string Request(string addr, string message)
        {
            return Broker.Request(addr, message, 1000);
        }

        public static string Request(string addr, string message, int timeout)
        {
            return Broker.Request(addr, message, "rpc_queue", timeout);
        }

        /// <summary>
        /// Returns the reply text, or null on a timeout, on a reply with another correlation id, or
        /// on any exception.
        /// </summary>
        public static string Request(string addr, string message, string queueName, int timeout)
        {
            try
            {
                var factory = new ConnectionFactory();
                factory.Endpoint = new AmqpTcpEndpoint(new Uri(addr));
                using (var connection = factory.CreateConnection())
                using (var channel = connection.CreateModel())
                {
                    // A server-named, exclusive, auto-deleted queue is made for each call, so this
                    // reply queue only receives replies to this one request.
                    string replyQueueName = channel.QueueDeclare();
                    var consumer = new QueueingBasicConsumer(channel);
                    channel.BasicConsume(replyQueueName, false, consumer);
                    string correlationId = Guid.NewGuid().ToString();
                    var props = channel.CreateBasicProperties();
                    props.ReplyTo = replyQueueName;
                    props.CorrelationId = correlationId;
                    var messageBytes = Encoding.UTF8.GetBytes(message);
                    channel.BasicPublish("", queueName, props, messageBytes);
                    BasicDeliverEventArgs ea = null;
                    // A positive timeout waits at most that many milliseconds and a timeout of
                    // zero or below waits forever. For example, Request(addr, msg) waits 1000 ms.
                    if (timeout > 0)
                    {
                        if (!consumer.Queue.Dequeue(timeout, out ea))
                            return null;
                    }
                    else
                        ea = consumer.Queue.Dequeue();
                    // Only the first delivery is checked. A mismatched id gives null at once and
                    // does not wait for another reply.
                    if (ea.BasicProperties.CorrelationId == correlationId)
                        return Encoding.UTF8.GetString(ea.Body);
                    else
                        return null;
                }
            }
            catch (Exception exp)
            {
                LogManager.GetLogger<Broker>().Error(ExceptionUtil.WriteException(exp));
                return null;
            }
        }

        public static void DoResponse(string addr, int max_concurrent, ResponseAction action)
        {
            Broker.DoResponse(addr, max_concurrent, "rpc_queue", action);
        }

        /// <summary>
        /// Uses the same worker batch and restart cycle as DoEvent, but publishes a reply for each
        /// request.
        /// </summary>
        public static void DoResponse(string addr, int max_concurrent, string queueName, ResponseAction action)
        {
            max_concurrent = Math.Max(max_concurrent, 1);
            int failed_count = 0;
            while (true)
            {
                LogManager.GetLogger<Broker>().Debug("DoResponse开始启动{0}个工作线程。。。", max_concurrent);
                for (int i = 0; i < max_concurrent; i++)
                {
                    ThreadPool.QueueUserWorkItem(o =>
                    {
                        var factory = new ConnectionFactory();
                        factory.Endpoint = new AmqpTcpEndpoint(new Uri(addr));
                        try
                        {
                            using (var connection = factory.CreateConnection())
                            using (var channel = connection.CreateModel())
                            {
                                channel.QueueDeclare(queueName, true, false, false, null);
                                channel.BasicQos(0, 1, false);
                                var consumer = new QueueingBasicConsumer(channel);
                                channel.BasicConsume(queueName, false, consumer);
                                while (true)
                                {
                                    string result = null;
                                    var ea = consumer.Queue.Dequeue();
                                    var body = ea.Body;
                                    var props = ea.BasicProperties;
                                    var replyProps = channel.CreateBasicProperties();
                                    // Copying the request's correlation id lets Request match this
                                    // reply to the message it sent.
                                    replyProps.CorrelationId = props.CorrelationId;
                                    try
                                    {
                                        var message = Encoding.UTF8.GetString(body);
                                        result = action(message);
                                    }
                                    catch (Exception exp)
                                    {
                                        LogManager.GetLogger<Broker>().Error(ExceptionUtil.WriteException(exp));
                                        // A failing handler still produces an empty reply, so the
                                        // caller gets "" instead of waiting until its timeout.
                                        result = "";
                                    }
                                    finally
                                    {
                                        // Publishing in finally ensures every request with a
                                        // reply-to address gets exactly one reply, empty for a null
                                        // result, before it is acked.
                                        var responseBytes = Encoding.UTF8.GetBytes(result ?? "");
                                        // A message with no reply-to address, such as one pushed
                                        // onto this queue, is still handled and acknowledged but
                                        // gets no reply.
                                        if (!string.IsNullOrEmpty(props.ReplyTo))
                                            channel.BasicPublish("", props.ReplyTo, replyProps, responseBytes);
                                        channel.BasicAck(ea.DeliveryTag, false);
                                    }
                                }
                            }
                        }
                        catch (Exception exp)
                        {
                            LogManager.GetLogger<Broker>().Error(ExceptionUtil.WriteException(exp));
                            Interlocked.Increment(ref failed_count);
                        }
                    });
                }
                LogManager.GetLogger<Broker>().Debug("DoResponse工作线程启动成功。");
                do
                {
                    Thread.Sleep(100);
                } while (failed_count < max_concurrent);
                failed_count = 0;
                LogManager.GetLogger<Broker>().Debug("DoResponse等待重新连接。。。");
                Thread.Sleep(10000);
            }
        }

        public static bool Publish(string addr, string message)
        {
            return Broker.Publish(addr, message, 1000);
        }

        public static bool Publish(string addr, string message, int timeout)
        {
            return Broker.Publish(addr, message, "pub_queue", timeout);
        }

        /// <summary>
        /// Here queueName names a durable fanout exchange, not a queue. The message goes out with
        /// no properties, so it is not persistent, and it reaches only the queues bound at that
        /// moment.
        /// </summary>
        public static bool Publish(string addr, string message, string queueName, int timeout)
        {
            try
            {
                var factory = new ConnectionFactory();
                factory.Endpoint = new AmqpTcpEndpoint(new Uri(addr));
                using (var connection = factory.CreateConnection())
                using (var channel = connection.CreateModel())
                {
                    channel.ExchangeDeclare(queueName, ExchangeType.Fanout, true);
                    var messageBytes = Encoding.UTF8.GetBytes(message);
                    channel.BasicPublish(queueName, "", null, messageBytes);
                }
            }
            catch (Exception exp)
            {
                LogManager.GetLogger<Broker>().Error(ExceptionUtil.WriteException(exp));
                return false;
            }
            return true;
        }

        public static void Subscribe(string addr, Action<string> action)
        {
            Broker.Subscribe(addr, "pub_queue", action);
        }

        /// <summary>
        /// Runs on the caller's thread and never returns. One connection handles every message in
        /// turn.
        /// </summary>
        public static void Subscribe(string addr, string queueName, Action<string> action)
        {
            var factory = new ConnectionFactory();
            factory.Endpoint = new AmqpTcpEndpoint(new Uri(addr));
            while (true)
            {
                LogManager.GetLogger<Broker>().Debug("Subscribe开始启动。。。");
                try
                {
                    using (var connection = factory.CreateConnection())
                    using (var channel = connection.CreateModel())
                    {
                        channel.ExchangeDeclare(queueName, ExchangeType.Fanout, true);
                        // Every connection declares a new server-named exclusive queue bound to
                        // the exchange. Each subscriber therefore gets its own copy, and messages
                        // published while it is disconnected are not kept for it.
                        var queueNameSubscribe = channel.QueueDeclare();
                        channel.QueueBind(queueNameSubscribe, queueName, "");
                        var consumer = new QueueingBasicConsumer(channel);
                        // Automatic acknowledgement removes each message on delivery, so a handler
                        // error is only logged.
                        channel.BasicConsume(queueNameSubscribe, true, consumer);
                        LogManager.GetLogger<Broker>().Debug("Subscribe启动成功。");
                        while (true)
                        {
                            var ea = consumer.Queue.Dequeue();
                            var body = ea.Body;
                            var result = Encoding.UTF8.GetString(body);
                            try
                            {
                                action(result);
                            }
                            catch (Exception exp)
                            {
                                LogManager.GetLogger<Broker>().Error(ExceptionUtil.WriteException(exp));
                            }
                        }
                    }
                }
                catch (Exception exp)
                {
                    // Any connection or dequeue failure is logged, then the loop waits 10 seconds
                    // and reconnects with a fresh queue.
                    LogManager.GetLogger<Broker>().Error(ExceptionUtil.WriteException(exp));
                    LogManager.GetLogger<Broker>().Debug("Subscribe等待重新连接。。。");
                    Thread.Sleep(10000);
                }
            }
        }
    }
}
