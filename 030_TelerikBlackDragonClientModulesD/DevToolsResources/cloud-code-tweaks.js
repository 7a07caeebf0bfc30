// Tweaks of the DevTools front end for debugging cloud code, run when an inspector page has loaded
// its document. Cloud code runs in Node.js on the server: it has no page, so the panels that show a
// page (elements, resources, network, timeline, audits) are hidden and the Sources panel is opened.
(function () {
    var style = document.createElement('style');
    style.textContent = '#tab-elements, #tab-resources, #tab-network, #tab-timeline, #tab-audits { display: none; }';
    document.head.appendChild(style);

    localStorage.setItem('lastActivePanel', '"sources"');
})();
