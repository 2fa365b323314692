// The JavaScript functions that the client's components call through IJSRuntime.

// Draws (or redraws) a Chart.js chart on the canvas with the given id.
const charts = {};
window.setup = (id, config) => {
    const canvas = document.getElementById(id);
    if (!canvas) return;
    if (charts[id]) charts[id].destroy();
    charts[id] = new Chart(canvas, config);
};

// Wires the EXPORT button (#export-excel) to download the page's list table as an Excel sheet.
window.export_excel = () => {
    const button = document.getElementById('export-excel');
    if (!button || button.dataset.wired) return;
    button.dataset.wired = 'true';
    button.addEventListener('click', () => {
        const table = document.querySelector('table.tbl-parent');
        if (!table) return;
        const sheet = '<html><head><meta charset="utf-8"></head><body>' + table.outerHTML + '</body></html>';
        const link = document.createElement('a');
        link.href = URL.createObjectURL(new Blob([sheet], { type: 'application/vnd.ms-excel' }));
        link.download = (document.title || 'table') + '.xls';
        link.click();
        URL.revokeObjectURL(link.href);
    });
};

// Called after a list page has loaded its rows: the rows are paged by the server, so only the
// export button needs wiring to the new table.
window.TablePaginate = () => window.export_excel();

window.screenResolution = {
    getWidth: () => window.innerWidth
};

// Asks the browser for a push subscription; answers null where the browser has no push service
// or the user declines.
window.blazorPushNotifications = {
    requestSubscription: async () => {
        try {
            if (!('serviceWorker' in navigator) || !('PushManager' in window)) return null;
            const registration = await navigator.serviceWorker.getRegistration();
            if (!registration) return null;
            const subscription = await registration.pushManager.getSubscription();
            if (!subscription) return null;
            const json = subscription.toJSON();
            return { url: json.endpoint, p256dh: json.keys.p256dh, auth: json.keys.auth };
        } catch {
            return null;
        }
    }
};
