// Stand-in for the WebKit Web Inspector front end (webkit-inspector.zip, native-script-ios.zip): see main.html.
// The front end's host, InspectorFrontendHost. A host program may have given its own members (the client's
// ios-debug-on-device-tweaks.js puts the device connection in initializeWebSocket and sendMessageToBackend);
// each member it lacks is the page's own: a WebSocket to the backend, which answers through
// InspectorBackend.dispatch.
(function (global) {
    'use strict';

    var host = global.InspectorFrontendHost = global.InspectorFrontendHost || {};
    var socket = null;
    var pending = [];

    var members = {
        // The backend commands of the newest protocol, unless the host names those of another.
        inspectorBackendCommandsURLs: function () {
            return ['Protocol/InspectorBackendCommands.js'];
        },

        initializeWebSocket: function (url) {
            socket = new global.WebSocket(url);
            socket.addEventListener('open', function () {
                pending.splice(0).forEach(function (message) { socket.send(message); });
            });
            socket.addEventListener('message', function (event) {
                global.InspectorBackend.dispatch(event.data);
            });
            socket.addEventListener('close', function () {
                global.InspectorPage.showStatus('Disconnected');
            });
        },

        // What is sent before the socket opens goes when it opens, in order.
        sendMessageToBackend: function (message) {
            if (socket && socket.readyState === 1) {
                socket.send(message);
            } else {
                pending.push(message);
            }
        }
    };

    Object.keys(members).forEach(function (name) {
        if (typeof host[name] !== 'function') {
            host[name] = members[name];
        }
    });
})(this);
