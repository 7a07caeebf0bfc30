// Simulator prefix of cordova.js: the simulated device's screen, user agent and orientation, and the bridge the
// simulator calls into (ICE_SimulatorBridge). The <...> values are filled in when cordova.js is served.
(function (window) {
    var define = function (target, name, value) {
        try {
            Object.defineProperty(target, name, { get: function () { return value; }, configurable: true });
        } catch (e) {
            // Some browser objects keep their own values.
        }
    };

    define(window.navigator, "userAgent", "<userAgent>");
    define(window.screen, "width", <screenWidth>);
    define(window.screen, "availWidth", <screenWidth>);
    define(window.screen, "height", <screenHeight>);
    define(window.screen, "availHeight", <screenAvailableHeight>);

    var orientation = "<orientation>";
    define(window, "orientation", orientation);

    window.ICE_SimulatorBridge = {
        touchOrigin: null,

        // The simulator tells the page that the device was turned; angles as window.orientation gives them.
        updateOrietation: function (angle) {
            define(window, "orientation", angle);
            var event = document.createEvent("Event");
            event.initEvent("orientationchange", true, false);
            window.dispatchEvent(event);
        },

        // The origin of the second finger of a simulated multi-touch; negative coordinates clear it.
        setTouchOrigin: function (clientX, clientY, pageX, pageY, screenX, screenY) {
            this.touchOrigin = clientX < 0 ? null : {
                clientX: clientX, clientY: clientY, pageX: pageX, pageY: pageY, screenX: screenX, screenY: screenY
            };
        }
    };
})(window);
