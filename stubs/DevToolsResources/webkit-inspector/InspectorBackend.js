// Stand-in for the WebKit Web Inspector front end (webkit-inspector.zip, native-script-ios.zip): see main.html.
// InspectorBackend: the protocol's domains, as the loaded Protocol/.../InspectorBackendCommands.js registers them,
// commands sent through the host with their ids, and dispatch, which takes each message of the backend (the text
// of the socket, or the object the client's bridge hands in) and shows it, with the command it answers.
(function (global) {
    'use strict';

    var nextId = 1;
    var sentCommands = {};

    global.InspectorBackend = {
        protocolVersion: null,
        domains: [],

        registerProtocol: function (version, domains) {
            this.protocolVersion = version;
            this.domains = domains;
        },

        sendCommand: function (method, params) {
            var command = { id: nextId++, method: method, params: params || {} };
            sentCommands[command.id] = method;
            var text = JSON.stringify(command);
            global.InspectorFrontendHost.sendMessageToBackend(text);
            global.InspectorPage.show('sent', text);
            return command.id;
        },

        dispatch: function (message) {
            var text = typeof message === 'string' ? message : JSON.stringify(message);
            var parsed = typeof message === 'string' ? JSON.parse(message) : message;
            var answered = parsed.id !== undefined ? sentCommands[parsed.id] : null;
            if (answered) {
                delete sentCommands[parsed.id];
            }

            global.InspectorPage.show(parsed.error ? 'error' : 'received', (answered ? answered + ' \u2190 ' : '') + text);
        }
    };
})(this);
