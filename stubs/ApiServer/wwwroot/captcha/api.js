// Captcha stand-in (the real captcha provider is an outside service): grecaptcha.render(container,
// { sitekey, callback, "expired-callback" }) draws a checkbox; ticking it asks this server for a
// token (POST /captcha/token) and hands it to callback, which the server accepts once with an
// application; unticking calls expired-callback.
window.grecaptcha = {
    widgets: 0,
    render(container, options) {
        const element = typeof container === "string" ? document.getElementById(container) : container;
        const label = document.createElement("label");
        label.className = "border rounded p-3 d-inline-block bg-light";
        const box = document.createElement("input");
        box.type = "checkbox";
        box.className = "form-check-input me-2";
        box.addEventListener("change", async () => {
            if (!box.checked) {
                options["expired-callback"]?.();
                return;
            }
            const response = await fetch("captcha/token", { method: "POST" });
            if (response.ok) options.callback?.(await response.text());
            else box.checked = false;
        });
        label.append(box, "I'm not a robot (captcha stand-in)");
        element.replaceChildren(label);
        return this.widgets++;
    }
};
