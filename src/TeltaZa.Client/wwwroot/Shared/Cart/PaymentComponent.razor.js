// Clears the payment radio buttons (the DOM keeps them checked after the component resets its choice).
export function uncheckPayments() {
    document.querySelectorAll('input[name="selectedPaymentOption"]').forEach(input => input.checked = false);
}
