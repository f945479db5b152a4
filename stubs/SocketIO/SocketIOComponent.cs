// Stand-in for the Unity socket.io component (SocketIOComponent, SocketIOEvent and JSONObject). The connection
// is handed to the NuGet package SocketIOClient; received events are queued off the network and handed to the
// On handlers in Update, a lost connection as "disconnect". With no url it does not connect (as in tests):
// Receive queues an event as a received one is, and emitted keeps what was sent.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using UnityEngine;

namespace SocketIO
{
    public class SocketIOComponent : MonoBehaviour
    {
        public string url = "";
        public readonly List<SocketIOEvent> emitted = new List<SocketIOEvent>();
        readonly ConcurrentQueue<SocketIOEvent> received = new ConcurrentQueue<SocketIOEvent>();
        readonly Dictionary<string, Action<SocketIOEvent>> handlers = new Dictionary<string, Action<SocketIOEvent>>();
        SocketIOClient.SocketIO client;

        void Start()
        {
            if (string.IsNullOrEmpty(url)) return;
            client = new SocketIOClient.SocketIO(new Uri(url));
            client.OnAny((name, ctx) =>
            {
                Receive(name, new JSONObject(ctx.GetValue<JsonElement>(0).GetRawText()));
                return Task.CompletedTask;
            });
            client.OnDisconnected += (sender, reason) => Receive("disconnect", new JSONObject());
            _ = client.ConnectAsync();
        }

        void Update()
        {
            while (received.TryDequeue(out SocketIOEvent e))
                if (handlers.TryGetValue(e.name, out Action<SocketIOEvent> handler))
                    handler(e);
        }

        public void Receive(string name, JSONObject data)
        {
            received.Enqueue(new SocketIOEvent(name, data));
        }

        public void On(string name, Action<SocketIOEvent> callback)
        {
            handlers[name] = handlers.GetValueOrDefault(name) + callback;
        }

        public void Emit(string name, JSONObject data)
        {
            emitted.Add(new SocketIOEvent(name, data));
            client?.EmitAsync(name, new object[] { JsonDocument.Parse(data.ToString()).RootElement });
        }
    }

    public class SocketIOEvent
    {
        public string name;
        public JSONObject data;

        public SocketIOEvent(string name, JSONObject data)
        {
            this.name = name;
            this.data = data;
        }
    }
}

public class JSONObject
{
    readonly JsonNode node;

    public JSONObject() : this(new JsonObject())
    {
    }

    public JSONObject(string json) : this(JsonNode.Parse(json))
    {
    }

    JSONObject(JsonNode node)
    {
        this.node = node;
    }

    public void AddField(string name, string value) => node[name] = value;
    public void AddField(string name, int value) => node[name] = value;
    public void AddField(string name, float value) => node[name] = value;
    public void AddField(string name, JSONObject value) => node[name] = value.node.DeepClone();

    public JSONObject this[string name] => node[name] == null ? null : new JSONObject(node[name]);

    public string str => node.GetValue<string>();

    public float n => float.Parse(node.ToJsonString(), CultureInfo.InvariantCulture);

    public override string ToString() => node.ToJsonString();
}
