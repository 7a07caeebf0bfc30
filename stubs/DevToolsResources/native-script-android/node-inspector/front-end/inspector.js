// Stand-in for node-inspector's front end (native-script-android.zip: node-inspector/front-end/): see
// inspector.html. The messages are those of the V8 debugger protocol, which bin/inspector.js relays as they are.
(function () {
    'use strict';

    var socket = null;
    var sequence = 0;

    function show(kind, text) {
        var item = document.createElement('li');
        item.className = kind;
        item.textContent = text;
        document.getElementById('messages').appendChild(item);
    }

    function queryParameter(name) {
        var match = new RegExp('[?&]' + name + '=([^&#]*)').exec(window.location.search);
        return match ? decodeURIComponent(match[1]) : null;
    }

    function sendRequest(command, args) {
        var request = { seq: ++sequence, type: 'request', command: command };
        if (args) {
            request.arguments = args;
        }

        var text = JSON.stringify(request);
        socket.send(text);
        show('sent', text);
    }

    window.addEventListener('DOMContentLoaded', function () {
        var address = queryParameter('ws');
        if (!address) {
            show('status', 'No debugger address: the page is opened as inspector.html?ws=<host:port>.');
            return;
        }

        show('status', 'Connecting to ' + address);
        socket = new WebSocket('ws://' + address);
        socket.onopen = function () {
            show('status', 'Connected');
            sendRequest('version');
        };
        socket.onmessage = function (event) {
            show('received', event.data);
        };
        socket.onclose = function () {
            show('status', 'Disconnected');
        };

        document.getElementById('request').addEventListener('submit', function (event) {
            event.preventDefault();
            var args = document.getElementById('arguments').value;
            try {
                sendRequest(document.getElementById('command').value, args ? JSON.parse(args) : null);
            } catch (e) {
                show('status', e.message);
            }
        });
    });
})();
