// Runs in the developer tools page: "inspect element" in the simulator turns on the tools' element search and
// clicks the element at the chosen point (InspectElementBridge is the simulator's bound object).
InspectElementBridge.toggleSearchingForNode = function () {
    var controller = window.WebInspector && WebInspector.inspectElementModeController;
    if (controller) {
        controller.toggleSearch();
    }

    InspectElementBridge.SimulateClick();
};

if (InspectElementBridge.GetIsInspectModeTriggered()) {
    InspectElementBridge.toggleSearchingForNode();
}
