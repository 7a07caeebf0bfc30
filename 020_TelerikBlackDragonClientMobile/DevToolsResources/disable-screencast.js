// Run by DebugOnDeviceViewModel when the debug-on-device page has loaded, for a Cordova app on Android 5.0
// or later. The debug view does without the device's screencast: the front end's Page.startScreencast
// command does not reach the device (DebugOnDeviceBridge), and the front end gets an empty answer in its place.
(function (global) {
    'use strict';

    var WebSocket = global.WebSocket;
    var send = WebSocket.prototype.send;

    WebSocket.prototype.send = function (data) {
        var command = null;
        try {
            command = JSON.parse(data);
        } catch (e) {
            // Not a protocol command: it goes to the device as it is.
        }

        if (command && command.method === 'Page.startScreencast') {
            this.receiveMessage(JSON.stringify({ id: command.id, result: {} }));
            return;
        }

        send.call(this, data);
    };
})(this);
