// Stand-in for node-inspector (native-script-android.zip: node-inspector/bin/inspector.js), which 018's
// NativeScriptWebView starts with Node.js as
//     node inspector.js --debug-port=<local port forwarded to the app's V8 debugger> --web-port=<port>
// It does no protocol translation: it listens on 127.0.0.1:<web-port>, takes a WebSocket upgrade on any path
// ("/ws?port=<n>" names the debugger port, else --debug-port is used), and relays between that WebSocket and the
// V8 debugger's socket: each text message goes to the debugger as one message framed with its Content-Length
// header, and each message body from the debugger comes back as one text message. Either side closing closes
// the other. It needs nothing but Node.js.
'use strict';

var crypto = require('crypto');
var net = require('net');
var url = require('url');

var WebSocketGuid = '258EAFA5-E914-47DA-95CA-C5AB0DC85B11';

function option(name, fallback) {
    var prefix = '--' + name + '=';
    var argument = process.argv.filter(function (a) { return a.indexOf(prefix) === 0; })[0];
    return argument ? parseInt(argument.substring(prefix.length), 10) : fallback;
}

var debugPort = option('debug-port', 5858);
var webPort = option('web-port', 8080);

// One unmasked text frame, as a server sends it.
function textFrame(text) {
    var payload = Buffer.from(text, 'utf8');
    var header;
    if (payload.length <= 125) {
        header = Buffer.from([0x81, payload.length]);
    } else if (payload.length <= 0xFFFF) {
        header = Buffer.from([0x81, 126, payload.length >> 8, payload.length & 0xFF]);
    } else {
        header = Buffer.alloc(10);
        header[0] = 0x81;
        header[1] = 127;
        header.writeUInt32BE(Math.floor(payload.length / 0x100000000), 2);
        header.writeUInt32BE(payload.length % 0x100000000, 6);
    }

    return Buffer.concat([header, payload]);
}

// Reads the client's frames from the buffer: calls onText for each whole text message and onClose for a close
// frame; returns what is left of an incomplete frame.
function readFrames(buffer, onText, onClose, state) {
    while (buffer.length >= 2) {
        var opcode = buffer[0] & 0x0F;
        var final = (buffer[0] & 0x80) !== 0;
        var masked = (buffer[1] & 0x80) !== 0;
        var length = buffer[1] & 0x7F;
        var offset = 2;
        if (length === 126) {
            if (buffer.length < 4) {
                break;
            }

            length = buffer.readUInt16BE(2);
            offset = 4;
        } else if (length === 127) {
            if (buffer.length < 10) {
                break;
            }

            length = buffer.readUInt32BE(2) * 0x100000000 + buffer.readUInt32BE(6);
            offset = 10;
        }

        var mask = masked ? buffer.slice(offset, offset + 4) : null;
        offset += masked ? 4 : 0;
        if (buffer.length < offset + length) {
            break;
        }

        var payload = Buffer.from(buffer.slice(offset, offset + length));
        for (var i = 0; mask && i < payload.length; i++) {
            payload[i] ^= mask[i % 4];
        }

        buffer = buffer.slice(offset + length);
        if (opcode === 0x8) {
            onClose();
            return Buffer.alloc(0);
        }

        if (opcode === 0x1 || opcode === 0x0) {
            state.parts.push(payload);
            if (final) {
                onText(Buffer.concat(state.parts).toString('utf8'));
                state.parts = [];
            }
        }
    }

    return buffer;
}

// Reads the debugger's messages from the buffer (headers, a blank line, then Content-Length bytes of body):
// calls onBody for each non-empty body; returns what is left of an incomplete message.
function readDebuggerMessages(buffer, onBody) {
    for (;;) {
        var headerEnd = buffer.indexOf('\r\n\r\n');
        if (headerEnd < 0) {
            return buffer;
        }

        var match = /Content-Length:\s*(\d+)/i.exec(buffer.slice(0, headerEnd).toString('utf8'));
        var length = match ? parseInt(match[1], 10) : 0;
        var bodyStart = headerEnd + 4;
        if (buffer.length < bodyStart + length) {
            return buffer;
        }

        if (length > 0) {
            onBody(buffer.slice(bodyStart, bodyStart + length).toString('utf8'));
        }

        buffer = buffer.slice(bodyStart + length);
    }
}

function relay(client, path, rest) {
    var port = parseInt(url.parse(path, true).query.port, 10) || debugPort;
    var debuggerSocket = net.connect(port, '127.0.0.1');
    var fromClient = rest;
    var fromDebugger = Buffer.alloc(0);
    var state = { parts: [] };

    function closeBoth() {
        client.end();
        debuggerSocket.end();
    }

    function sendToDebugger(text) {
        var body = Buffer.from(text, 'utf8');
        debuggerSocket.write('Content-Length: ' + body.length + '\r\n\r\n');
        debuggerSocket.write(body);
    }

    function onClientData(data) {
        fromClient = readFrames(Buffer.concat([fromClient, data]), sendToDebugger, closeBoth, state);
    }

    debuggerSocket.on('data', function (data) {
        fromDebugger = readDebuggerMessages(Buffer.concat([fromDebugger, data]), function (body) {
            client.write(textFrame(body));
        });
    });
    debuggerSocket.on('error', function (error) {
        console.error('debugger port ' + port + ': ' + error.message);
        closeBoth();
    });
    debuggerSocket.on('close', closeBoth);
    client.on('close', closeBoth);
    client.on('data', onClientData);
    onClientData(Buffer.alloc(0));
}

var server = net.createServer(function (client) {
    var request = Buffer.alloc(0);
    client.on('error', function () { client.destroy(); });
    client.on('data', function onRequest(data) {
        request = Buffer.concat([request, data]);
        var headerEnd = request.indexOf('\r\n\r\n');
        if (headerEnd < 0) {
            return;
        }

        client.removeListener('data', onRequest);
        var lines = request.slice(0, headerEnd).toString('utf8').split('\r\n');
        var key = lines.map(function (line) { return /^Sec-WebSocket-Key:\s*(.+)$/i.exec(line); }).filter(Boolean)[0];
        var path = lines[0].split(' ')[1] || '/';
        if (!key) {
            client.end('HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\nConnection: close\r\n\r\n');
            return;
        }

        var accept = crypto.createHash('sha1').update(key[1].trim() + WebSocketGuid).digest('base64');
        client.write('HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\n' +
            'Sec-WebSocket-Accept: ' + accept + '\r\n\r\n');
        relay(client, path, request.slice(headerEnd + 4));
    });
});

server.listen(webPort, '127.0.0.1', function () {
    console.log('node-inspector stand-in on 127.0.0.1:' + webPort + ', V8 debugger port ' + debugPort);
});
