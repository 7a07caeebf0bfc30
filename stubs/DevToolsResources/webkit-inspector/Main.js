// Stand-in for the WebKit Web Inspector front end (webkit-inspector.zip, native-script-ios.zip): see main.html.
(function (global) {
    'use strict';

    var document = global.document;

    global.InspectorPage = {
        show: function (kind, text) {
            var item = document.createElement('li');
            item.className = kind;
            item.textContent = text;
            document.getElementById('messages').append(item);
        },

        showStatus: function (text) {
            document.getElementById('status').textContent = text;
        }
    };

    function queryParameter(name) {
        var match = new RegExp('[?&]' + name + '=([^&#]*)').exec(global.location.search);
        return match ? decodeURIComponent(match[1]) : null;
    }

    // Each script after the one before it, as the backend commands of a protocol build on each other.
    function loadScripts(urls, done) {
        if (!urls.length) {
            done();
            return;
        }

        var script = document.createElement('script');
        script.src = urls[0];
        script.onload = function () { loadScripts(urls.slice(1), done); };
        script.onerror = function () {
            global.InspectorPage.show('error', 'Cannot load ' + urls[0]);
            loadScripts(urls.slice(1), done);
        };
        document.head.append(script);
    }

    global.addEventListener('DOMContentLoaded', function () {
        var address = queryParameter('ws');
        if (!address) {
            global.InspectorPage.showStatus('No backend address: the page is opened as main.html?ws=<host:port>.');
            return;
        }

        loadScripts(global.InspectorFrontendHost.inspectorBackendCommandsURLs(), function () {
            var backend = global.InspectorBackend;
            global.InspectorPage.showStatus('Protocol ' + backend.protocolVersion + ', backend ' + address);
            global.InspectorFrontendHost.initializeWebSocket('ws://' + address);
            backend.domains.forEach(function (domain) {
                backend.sendCommand(domain + '.enable');
            });
        });

        document.getElementById('command').addEventListener('submit', function (event) {
            event.preventDefault();
            var params = document.getElementById('params').value;
            try {
                global.InspectorBackend.sendCommand(document.getElementById('method').value, params ? JSON.parse(params) : null);
            } catch (e) {
                global.InspectorPage.show('error', e.message);
            }
        });
    });
})(this);
