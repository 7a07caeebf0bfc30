// Run by DebugOnDeviceViewModel in the debug-on-device page of an Android device, after
// devtools-legacy-support.js. Android's bridge (WebSocketBridge) calls WebSocket.staticOnOpen() when the
// device connection opens and WebSocket.staticOnMessage(<message>) for each message, the device's JSON
// inserted as an object literal; the front end's socket reads each message as the JSON text it parses.
(function (global) {
    'use strict';

    var WebSocket = global.WebSocket;

    WebSocket.staticOnOpen = function () {
        WebSocket.openAll();
    };

    WebSocket.staticOnMessage = function (message) {
        WebSocket.receiveAll(typeof message === 'string' ? message : JSON.stringify(message));
    };
})(this);
