// Stand-in for the WebKit Web Inspector front end (see main.html): the backend commands of the 9.0 protocol
// (an app's web view on an iOS device, iOS 9.0 up to the next version that has its own file),
// which the page loads when its host names this file. The stand-in registers the domains it enables.
InspectorBackend.registerProtocol('9.0', ['Inspector', 'Runtime', 'Console', 'Debugger', 'Page', 'Network']);
