// Global functions the client calls through IJSRuntime.

function MyDOMGetBoundingClientRect(element) {
    return element.getBoundingClientRect().toJSON();
}

function isChildFocused(element) {
    return !!element && element.contains(document.activeElement);
}

function isElementVisible(element) {
    if (!element) return false;
    const rect = element.getBoundingClientRect();
    return rect.width > 0 && rect.height > 0 && rect.bottom > 0 && rect.right > 0 &&
        rect.top < window.innerHeight && rect.left < window.innerWidth;
}

// Saves a file from a URL or data: URI under the given name.
function DownloadFile(fileName, url) {
    const link = document.createElement("a");
    link.href = url;
    link.download = fileName;
    document.body.appendChild(link);
    link.click();
    link.remove();
}

function scrollToElementId(id) {
    document.getElementById(id)?.scrollIntoView();
}

// Tells BrowserResizeService (one per app) the window was resized, at most every 200 ms.
window.browserResize = {
    register(dotNetReference) {
        this.unregister();
        let timer;
        this.handler = () => {
            clearTimeout(timer);
            timer = setTimeout(() => dotNetReference.invokeMethodAsync("OnBrowserResize"), 200);
        };
        window.addEventListener("resize", this.handler);
    },
    unregister() {
        if (this.handler) window.removeEventListener("resize", this.handler);
        this.handler = null;
    },
    getInnerWidth() {
        return window.innerWidth;
    }
};

// Renders the captcha widget into the element with this id and reports to the page's
// CallbackOnSuccess(token) / CallbackOnExpired(). The provider's script (captcha/api.js, served by
// the server) is loaded on first use; returns the widget id.
async function googleRecaptcha(dotNetObject, selector, sitekey) {
    if (!window.grecaptcha) {
        await new Promise((resolve, reject) => {
            const script = document.createElement("script");
            script.src = "captcha/api.js";
            script.onload = resolve;
            script.onerror = reject;
            document.head.appendChild(script);
        });
    }
    return grecaptcha.render(selector, {
        sitekey: sitekey,
        callback: token => dotNetObject.invokeMethodAsync("CallbackOnSuccess", token),
        "expired-callback": () => dotNetObject.invokeMethodAsync("CallbackOnExpired")
    });
}

// ZoomableImage: the overlay shows the image enlarged (background-size) under the pointer; the
// wheel changes the enlargement between 150% and 600%.
window.onZoomableImageLoad = function (event) {
    const overlay = event.target.nextElementSibling;
    if (overlay) overlay.style.backgroundImage = `url('${event.target.currentSrc || event.target.src}')`;
};

window.onZoomableImageOverlayMouseMove = function (event) {
    const overlay = event.currentTarget;
    const rect = overlay.getBoundingClientRect();
    const x = Math.min(Math.max((event.clientX - rect.left) / rect.width, 0), 1) * 100;
    const y = Math.min(Math.max((event.clientY - rect.top) / rect.height, 0), 1) * 100;
    overlay.style.backgroundPosition = `${x}% ${y}%`;
};

window.onZoomableImageOverlayScroll = function (event) {
    event.preventDefault();
    const overlay = event.currentTarget;
    const size = parseInt(overlay.style.backgroundSize) || 300;
    overlay.style.backgroundSize = Math.min(Math.max(size - Math.sign(event.deltaY) * 50, 150), 600) + "%";
};
