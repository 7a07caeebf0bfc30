// Run by DebugOnDeviceViewModel in every debug-on-device page, before the platform's tweaks.
// The DevTools front ends reach their backend through a WebSocket to the address their "ws" query names.
// In the client that backend is the device connection held by the native object DebugOnDeviceBridge, so
// WebSocket becomes a socket carried over the bridge: the first one opened starts the bridge's connection
// (DebugOnDeviceBridge.Initialize), send hands each message to DebugOnDeviceBridge.Send, and the bridge's
// opening and messages reach every socket through receiveOpen and receiveMessage (the Android tweaks hand
// them on from the bridge's WebSocket.staticOnOpen and WebSocket.staticOnMessage).
(function (global) {
    'use strict';

    if (global.WebSocket && global.WebSocket.instances) {
        return;
    }

    var bridgeStarted = false;
    var bridgeOpened = false;

    function BridgeWebSocket(url) {
        this.url = url;
        this.readyState = BridgeWebSocket.CONNECTING;
        this.onopen = null;
        this.onmessage = null;
        this.onclose = null;
        this.onerror = null;
        this.listeners = {};
        BridgeWebSocket.instances.push(this);

        if (!bridgeStarted) {
            bridgeStarted = true;
            global.DebugOnDeviceBridge.Initialize();
        } else if (bridgeOpened) {
            // The connection is open already: this socket opens once its creator has set its handlers.
            var socket = this;
            global.setTimeout(function () { socket.receiveOpen(); }, 0);
        }
    }

    BridgeWebSocket.CONNECTING = 0;
    BridgeWebSocket.OPEN = 1;
    BridgeWebSocket.CLOSING = 2;
    BridgeWebSocket.CLOSED = 3;
    BridgeWebSocket.instances = [];

    // The bridge's connection is open: every socket not yet closed opens.
    BridgeWebSocket.openAll = function () {
        bridgeOpened = true;
        BridgeWebSocket.instances.forEach(function (socket) { socket.receiveOpen(); });
    };

    // A message from the device, as text, goes to every open socket.
    BridgeWebSocket.receiveAll = function (data) {
        BridgeWebSocket.instances.forEach(function (socket) { socket.receiveMessage(data); });
    };

    BridgeWebSocket.prototype.send = function (data) {
        if (this.readyState !== BridgeWebSocket.OPEN) {
            throw new Error('WebSocket is not open: readyState ' + this.readyState);
        }

        global.DebugOnDeviceBridge.Send(String(data));
    };

    // The device connection stays the bridge's: closing a socket only detaches it from the page.
    BridgeWebSocket.prototype.close = function () {
        if (this.readyState === BridgeWebSocket.CLOSED) {
            return;
        }

        this.readyState = BridgeWebSocket.CLOSED;
        BridgeWebSocket.instances.splice(BridgeWebSocket.instances.indexOf(this), 1);
        this.dispatchEvent({ type: 'close', code: 1000, reason: '', wasClean: true });
    };

    BridgeWebSocket.prototype.receiveOpen = function () {
        if (this.readyState === BridgeWebSocket.CONNECTING) {
            this.readyState = BridgeWebSocket.OPEN;
            this.dispatchEvent({ type: 'open' });
        }
    };

    BridgeWebSocket.prototype.receiveMessage = function (data) {
        if (this.readyState === BridgeWebSocket.OPEN) {
            this.dispatchEvent({ type: 'message', data: data });
        }
    };

    BridgeWebSocket.prototype.addEventListener = function (type, listener) {
        (this.listeners[type] = this.listeners[type] || []).push(listener);
    };

    BridgeWebSocket.prototype.removeEventListener = function (type, listener) {
        var listeners = this.listeners[type] || [];
        var index = listeners.indexOf(listener);
        if (index >= 0) {
            listeners.splice(index, 1);
        }
    };

    BridgeWebSocket.prototype.dispatchEvent = function (event) {
        event.target = this;
        var handler = this['on' + event.type];
        if (typeof handler === 'function') {
            handler.call(this, event);
        }

        (this.listeners[event.type] || []).slice().forEach(function (listener) {
            listener.call(this, event);
        }, this);
    };

    global.WebSocket = BridgeWebSocket;
})(this);
