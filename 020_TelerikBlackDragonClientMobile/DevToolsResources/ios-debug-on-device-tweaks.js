// Run by DebugOnDeviceViewModel in the debug-on-device page of an iOS device, after
// devtools-legacy-support.js and before the protocol of the device's iOS version is set
// (InspectorFrontendHost.inspectorBackendCommandsURLs). The Web Inspector front end talks to its backend
// through its host, InspectorFrontendHost; iOS's bridge (InspectorFrontendHostNativeImplementation) is that
// host's native side: initializeWebSocket opens the device connection (InitializeWebSocket), sendMessageToBackend
// hands each command on (SendMessageToBackend, which keeps what is sent before the connection opens), and the
// bridge answers through the front end's InspectorBackend.dispatch(<message>). The front end's own members of
// InspectorFrontendHost that are missing here stay its own.
(function (global) {
    'use strict';

    var host = global.InspectorFrontendHost = global.InspectorFrontendHost || {};

    host.initializeWebSocket = function () {
        global.DebugOnDeviceBridge.InitializeWebSocket();
    };

    host.sendMessageToBackend = function (message) {
        global.DebugOnDeviceBridge.SendMessageToBackend(typeof message === 'string' ? message : JSON.stringify(message));
    };
})(this);
