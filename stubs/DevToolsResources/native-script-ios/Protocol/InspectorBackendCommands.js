// Stand-in for the WebKit Web Inspector front end (see main.html): the backend commands of the newest protocol
// (the NativeScript runtime on an iOS device, iOS versions newer than every Legacy/ folder),
// which the page loads when its host names this file. The stand-in registers the domains it enables.
InspectorBackend.registerProtocol('newest', ['Inspector', 'Runtime', 'Console', 'Debugger']);
